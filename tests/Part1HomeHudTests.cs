using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Part1HomeHudTests : Part1Test
{
	static CoinsCounterObj Counter(out TMP_Text text, out GameObject plus, out GameObject dot)
	{
		Part1World.UI();
		var go = new GameObject("CoinsCounter", typeof(RectTransform));
		go.SetActive(false);
		var counter = go.AddComponent<CoinsCounterObj>();
		text = Part1World.Add<TextMeshProUGUI>(go, "Count");
		plus = new GameObject("Plus");
		dot = new GameObject("NotifDot");
		Part1World.Set(counter, "coinsCountText", text);
		Part1World.Set(counter, "coin", new GameObject("Coin"));
		Part1World.Set(counter, "plusImage", plus);
		Part1World.Set(counter, "coinsCounterButton", Part1World.Add<Button>(go, "Button"));
		Part1World.Set(counter, "notifDot", dot);
		Part1World.Set(counter, "glowImage", Part1World.Add<Image>(go, "Glow"));
		Part1World.Set(counter, "outlineImage", Part1World.Add<Image>(go, "Outline").gameObject);
		Part1World.Set(counter, "coinTextContainerImage", Part1World.Add<Image>(go, "Container"));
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

		counter.Init(inStore: true);

		Assert.False(plus.activeSelf);
		Assert.False(dot.activeSelf);
	}
}
