using WellaLor;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuitScreen : PopupScreen
{
    public static bool saveAll = true;
    public static int lastScreen = -1;

    GameObject screen;

    #region PUBLIC GAMEOBJECT REFERENCES

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public GameObject panel;

    #endregion
    
    #region NEW UI LAYOUT REFERENCES
    [Space]
    [Header("NEW UI LAYOUT REFERENCES")]
    public Image overlay;
    #endregion


    void Awake()
    {
        screen = gameObject;
    }

    void OnEnable()
    {
        PerformEditorSpecificAction();
        PostShow();
    }

    void PerformEditorSpecificAction()
    {
#if UNITY_EDITOR
        WoodmanTheme.GetThemedImage(panel.GetComponent<Image>());
#endif
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "exit_confirm", "view");
        if (lastScreen == -1)
        {
            lastScreen = 2;
        }

        AnimationManager.Style.AnimateSlideupPopupNew(panel, overlay);
    }

    public override void DoBeforeHide()
    {
        Track.TrackCounter("dialog", "", "", "exit_confirm", "close");
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, overlay).OnComplete(outroCallback.Invoke);
    }

    public void Back()
    {
        CheckHide();
        Util.CurScreen = lastScreen;
    }

    public override void HardwareBackButtonPressed()
    {
	}

    public void Quit()
    {
        screen.SetActive(false);
        Util.CurScreen = lastScreen;
        saveAll = false;
        Track.TrackCounter("dialog", "", "", "exit_confirm", "end");
        Invoke(nameof(CustomApplicationQuit), 0.5f);
    }

    void CustomApplicationQuit()
    {
#if UNITY_ANDROID
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call<bool>("moveTaskToBack", true);
        }
#endif
    }
}
