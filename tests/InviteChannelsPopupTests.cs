using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The invite-channels popup (MysteryBoxDescPopup) surfaces from the home
// popup table once the player has played enough turns, then only after its cooldown and a further
// run of turns.
public class InviteChannelsPopupTests : AppShellTest
{
	private readonly int turns = Game.TotalTurnCount;
	protected override void PutBack() => SharedFixture.SetTotalTurnCount(turns);

	private static void Prefab(System.Type type, GameObject go)
	{
		if (type != typeof(MysteryBoxDescPopup)) return;
		var popup = go.GetComponent<MysteryBoxDescPopup>();
		popup.panel = AppShellTestScene.Child(go, "Panel");
		popup.overLay = AppShellTestScene.Child(go, "Overlay").AddComponent<Image>();
		popup.popUpTypes = new[] { AppShellTestScene.Child(go, "Design1"), AppShellTestScene.Child(go, "Design2") };
	}

	[Fact]
	public void ThePopupShowsAtTheTurnThresholdThenWaitsForItsCooldownAndMoreTurns()
	{
		AppShellRuntime.Set(("InvitePopupSurfacing", "20:10"), ("InvitePopupSurfacingTime", "24"));
		PlayerPrefs.DeleteKey("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP");
		PlayerPrefs.DeleteKey("PLAYERPREF_KEY_INVITEFLOW_POPUP_CONSECUTIVE_COUNT");
		AppShellTestScene.StartScreenManager(new[] { typeof(ScreenFrameworkListScreen), typeof(MysteryBoxDescPopup) }, Prefab);
		PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
		SharedFixture.SetTotalTurnCount(19);
		Assert.False(MpGameList.CheckAndShowInvitePopup());
		SharedFixture.SetTotalTurnCount(20);
		Assert.True(MpGameList.CheckAndShowInvitePopup());

		PSScreenManager.ShowPopup<MysteryBoxDescPopup>(MysteryBoxDescPopup.POPUP_TYPE_AUTO_TRIGGER_POPUP, "");
		FrameLoop.Run(30);

		long next = PlayerPrefs.GetInt("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP");
		Assert.InRange(next - PSUtil.GetCurrentTimestamp(), 24 * 3600 - 5, 24 * 3600);
		Assert.False(MpGameList.CheckAndShowInvitePopup());   // cooling down

		// A day later: the turn count then is the baseline, ten more turns are needed.
		PlayerPrefs.SetInt("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP", (int)PSUtil.GetCurrentTimestamp() - 1);
		SharedFixture.SetTotalTurnCount(25);
		Assert.False(MpGameList.CheckAndShowInvitePopup());
		SharedFixture.SetTotalTurnCount(34);
		Assert.False(MpGameList.CheckAndShowInvitePopup());
		SharedFixture.SetTotalTurnCount(35);
		Assert.True(MpGameList.CheckAndShowInvitePopup());

		// Showing it again starts the next cooldown.
		PSScreenManager.ShowPopup<MysteryBoxDescPopup>(MysteryBoxDescPopup.POPUP_TYPE_AUTO_TRIGGER_POPUP, "");
		Assert.False(PlayerPrefs.HasKey("PLAYERPREF_KEY_INVITEFLOW_POPUP_CONSECUTIVE_COUNT"));
		Assert.False(MpGameList.CheckAndShowInvitePopup());
	}
}
