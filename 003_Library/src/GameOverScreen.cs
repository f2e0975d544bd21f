using UnityEngine;
using WellaLor;

/// <summary>
/// The classic game's game-over screen: its GameOverScrabble panel shows both players, the result and rematch/close.
/// Opened with the finished MultiPlayerGame; soloPlayAnimInProgress holds while a solo-series owl end animation plays.
/// </summary>
public class GameOverScreen : PopupScreen
{
    public static GameOverScreen instance;
    public static bool soloPlayAnimInProgress;

    private void Awake()
    {
        instance = this;
        SoloPlayAnimationPopup.onFinishCloseAnimationPanel += OnSoloPlayAnimationFinished;
    }

    private void OnDestroy()
    {
        SoloPlayAnimationPopup.onFinishCloseAnimationPanel -= OnSoloPlayAnimationFinished;
        if (instance == this) instance = null;
    }

    private static void OnSoloPlayAnimationFinished()
    {
        soloPlayAnimInProgress = false;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0 && parameters[0] is MultiPlayerGame game)
        {
            GameOverScrabble panel = GetComponentInChildren<GameOverScrabble>(true);
            if (panel != null) panel.init(game);
            soloPlayAnimInProgress = SoloPlayManager.ShowGameOverOwlAnim(game);
        }
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        Util.CurScreen = (int)ScreenNumbers.GameOverScreen;
    }
}
