/*
 * Checks the home coin counter, built inactive with every field wired and then activated. It
 * should show the balance, count up over frames after a refresh event, and show the plus and
 * notification dot except inside the store.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeHudTests : FreshStartTest
{
	/// <summary>
	/// The out parameters hand back the count text, plus and dot, so tests can read them directly.
	/// </summary>
	static CoinsCounterObj Counter(out TMP_Text text, out GameObject plus, out GameObject dot)
	{
		GameWorld.UI();
		var go = new GameObject("CoinsCounter", typeof(RectTransform));
		go.SetActive(false);
		var counter = go.AddComponent<CoinsCounterObj>();
		text = GameWorld.Add<TextMeshProUGUI>(go, "Count");
		plus = new GameObject("Plus");
		dot = new GameObject("NotifDot");
		GameWorld.Set(counter, "coinsCountText", text);
		GameWorld.Set(counter, "coin", new GameObject("Coin"));
		GameWorld.Set(counter, "plusImage", plus);
		GameWorld.Set(counter, "coinsCounterButton", GameWorld.Add<Button>(go, "Button"));
		GameWorld.Set(counter, "notifDot", dot);
		GameWorld.Set(counter, "glowImage", GameWorld.Add<Image>(go, "Glow"));
		GameWorld.Set(counter, "outlineImage", GameWorld.Add<Image>(go, "Outline").gameObject);
		GameWorld.Set(counter, "coinTextContainerImage", GameWorld.Add<Image>(go, "Container"));
		go.SetActive(true);
		return counter;
	}

	[Fact]
	public void CoinBalanceShowsAndCountsUpToNewBalance()
	{
		var counter = Counter(out var text, out var plus, out var dot);
		counter.Init();
		int before = Economy.TotalCash;
		Assert.Equal(before.ToString(), text.text);

		// Adding 600 and raising the animated refresh starts a count-up. After 15 frames the text
		// is strictly between the old and new balances, and after 45 it equals the new one.
		Economy.AddCash(600);
		GameEvents.RaiseOnRefreshEconomyWithAnim();
		FrameLoop.Run(15);
		int midway = int.Parse(text.text);
		FrameLoop.Run(30);

		Assert.InRange(midway, before + 1, before + 599);
		Assert.Equal((before + 600).ToString(), text.text);
		Assert.True(plus.activeSelf);
		Assert.True(dot.activeSelf);     // first sight of the counter: the free-coins dot shows
	}

	[Fact]
	public void InsideStoreCounterHasNoPlusAndNoDot()
	{
		var counter = Counter(out var text, out var plus, out var dot);

		// Inside the store the counter hides both the plus and the dot.
		counter.Init(inStore: true);

		Assert.False(plus.activeSelf);
		Assert.False(dot.activeSelf);
	}
}
