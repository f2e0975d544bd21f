/*
 * Shows or hides one named full screen for an action sequence and completes at once; param2 equal
 * to show shows, anything else hides. Shown screens go into the manager's CurrentlyActiveScreen,
 * which the letter placement and animation actions read back.
 */
using System.Collections;
using UnityEngine;

public class ShowTweenedScreenAction : GameAction
{
    private float durationInSecs;
    public const string ONBOARDING_SCREEN = "OnboardingScreen";
    public const string D0FTUE_SCREEN = "D0FtueScreen";
    public const string FBLOGIN_SCREEN = "FBLogin";
    public const string SHOW = "show";
    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        ActionSequenceManager inst = ActionSequenceManager.instance;
        if(inst == null)
        {
            Debug.LogError("ShowTweenedScreenAction : Unable to execute because actionsequence manager is null");
            return;
        }
        bool show = param2 == SHOW;
        GameObject prefab = null;
        D0FtueScreen d0ftue;
        switch (param1)
        {
            case ONBOARDING_SCREEN:
                if (show)
                {
                    // param3 and param4 go to the onboarding screen as its arguments.
                    OnboardingScreen onboardingScreen = PSScreenManager.ShowScreen<OnboardingScreen>(new object[] { param3, param4 });
                    inst.CurrentlyActiveScreen = onboardingScreen;
                }
                else
                {
                    OnboardingScreen onboardingScreen = inst.CurrentlyActiveScreen as OnboardingScreen;
                    if (onboardingScreen != null)
                        (onboardingScreen as OnboardingScreen).CheckHide();
                }
                break;
            case D0FTUE_SCREEN:
                if (show)
                {
                    // This screen is not opened through the screen manager: its prefab is loaded
                    // by name, instantiated and initialised with param3 and param4, then added by
                    // hand to the screen history and given focus.
                    prefab = (GameObject)(WarsAssetLoader.LoadAsset(prefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, D0FTUE_SCREEN, "d0ftue"));
                    GameObject screenPrefab = (GameObject)GameObject.Instantiate(prefab);
                    d0ftue = screenPrefab.GetComponent<D0FtueScreen>();
                    d0ftue.Init(param3, param4);
                    inst.CurrentlyActiveScreen = d0ftue;
                    PSScreenManager.ScreenHistory.Add(new ScreenManagerHistoryEntry(typeof(D0FtueScreen)));
                    PSScreenManager._instance.Focus = d0ftue;
                    // Subscribes the UI controller to sequence-complete events each time this
                    // screen is shown.
                    GameEvents.OnSequenceComplete += UIController.instance.OnSequenceComplete;
                }
                else
                {
                    d0ftue = inst.CurrentlyActiveScreen as D0FtueScreen;
                    if (d0ftue != null)
                        GameObject.Destroy(d0ftue.gameObject);
                }
                break;
            case FBLOGIN_SCREEN:
                if (show)
                {
                    // The login screen has only a show branch; hiding it does nothing.
                    UIController.instance.ShowFbLoginScreen();
                }
                break;
        }
    }
}
