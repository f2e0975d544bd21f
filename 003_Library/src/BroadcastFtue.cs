/*
 * FTUE popup for broadcast. Showing it marks "mbc" as seen, tracks the view, raises the carousel's
 * canvas and signals onftueShown(true); hiding it reverses both. Other code closes it through a
 * static event that each instance joins in Awake and leaves in OnDestroy.
 */
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class BroadcastFtue : PopupScreen {

	static System.Action HideBroadcastFtue;

	public static void RaiseOnHideBroadcastFtue() => (HideBroadcastFtue)?.Invoke();

    private void Awake()
    {
        HideBroadcastFtue += (HideFtue);
    }

	void OnDestroy()
    {
		HideBroadcastFtue -= (HideFtue);
	}

	public override BaseScreen Initialize(params object[] parameters)
	{
		transform.SetParent(UIController.instance.animatingCanvas.transform);
		return base.Initialize(parameters);
	}

    public override void PostShow()
    {
		Game.AddToFtueSeenList("mbc");
		Track.TrackCounter("dialog", "", "", "broadcast_ftue", "view");
		BroadcastController.instance.CheckAndSwitchBroadcastCanvas(true);
		BroadcastController.RaiseOnFtueShown(true);
	}

    public override void DoBeforeHide()
    {
		BroadcastController.instance.CheckAndSwitchBroadcastCanvas(false);
		BroadcastController.RaiseOnFtueShown(false);
	}

    /// <summary>
    /// Opens the scroll panel at the player's own entry before closing.
    /// </summary>
    public void BackClicked()
    {
		BroadcastController.instance.ShowBroadcastScrollPanel(BroadcastController.USER_PANEL_INDEX);
		HideFtue();
    }

	public void HideFtue()
	{
		CheckHide();
	}


}
