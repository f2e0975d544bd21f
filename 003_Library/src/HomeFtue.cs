using System;
using WellaLor;
#if UNITY_EDITOR
using Debug = DebugMod.Debug;
#else
using Debug = UnityEngine.Debug;
#endif

public class HomeFtue : PopupScreen
{
    public static bool isFtueShown = false;
    public static System.Action CloseFtue;
    
    [UnityEngine.SerializeField]
    public UnityEngine.GameObject DialogBoxA;
    
    [UnityEngine.SerializeField]
    public UnityEngine.GameObject DialogBoxB;

    public static bool isDialogA = false;

    private const string FtueA = "hs_ftue_1";
    private const string FtueB = "hs_ftue_2";

    public static void RaiseOnCloseFtue()
    {
        CloseFtue?.Invoke();
    }

    private void OnEnable()
    {
        // Render the dialog box according to whether there are games in the your-move list.
        if (UIController.GamesInYmList > 0)
        {
            DialogBoxA.SetActive(true);
            DialogBoxB.SetActive(false);
            isDialogA = true;
            MpGameList.instance.GetYourMovePanelForFtue(isDialogA);
        }
        else
        {
            PositionDialogB();
            DialogBoxA.SetActive(false);
            DialogBoxB.SetActive(true);
            isDialogA = false;
            MpGameList.instance.GetYourMovePanelForFtue(isDialogA);
        }
    }

    public void PositionDialogB()
    {
        DialogBoxB.GetComponent<UnityEngine.RectTransform>().position =
            MpGameList.instance.bestMatchCanvas.transform.GetChild(1).GetComponent<UnityEngine.RectTransform>()
                .position;
    }

    public override void PostShow()
    {
        isFtueShown = true;
        CloseFtue += this.OnClose;
        var fireBaseEvent = isDialogA ? FtueA : FtueB;
        Track.TrackCounter("dialog", "", "", fireBaseEvent, "view");
    }

    public void OnClose()
    {
        MpGameList.instance.ResetYourMovePanelForFtue(isDialogA);
        isFtueShown = false;
        var fireBaseEvent = isDialogA ? FtueA : FtueB;
        Track.TrackCounter("dialog", "", "", fireBaseEvent, "close");
        CheckHide();
    }

    public override void DoBeforeHide()
    {
        CloseFtue -= this.OnClose;
        UIController.instance.isHomeScreenFtue3Shown = false;
    }
}
