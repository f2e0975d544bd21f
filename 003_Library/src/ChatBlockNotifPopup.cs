/*
 * Notice about disabled chat. It slides in and out with the shared popup animations and logs view,
 * close and support-click events. On disable it unpauses the game and turns its camera back on.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using WellaLor;

public class ChatBlockNotifPopup : PopupScreen
{
    [SerializeField] RectTransform panel;
    [SerializeField] Image overlay;

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, overlay);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, overlay).OnComplete(() => outroCallback());
    }

    void OnEnable()
    {
        Track.TrackCounter("dialog", "", "", "chat_disabled", "view", "", "", "", "");
    }

    void OnDisable()
    {
        // When GameController.data is null at disable time, the unpause and camera steps are
        // skipped.
        if (GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "chat_disabled", "close", "", "", "", "");
        CheckHide();
    }

    public void SupportButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "chat_disabled", "click", "", "", "", "");
        Util.SendSupportEmail(true, "", "Block Enquiry", "");
    }
}
