/*
 * Shows a feature-unlock popup for quests, the leaderboard, a DQ game or solo play, picked by the
 * player's level. Initialize takes the type from the first parameter or derives it from the
 * current level and the MiniGames experiment. Setup then turns on the layout for that type, the
 * pending unlock FTUE is cleared and marked seen for this level, and a view event is sent. The
 * quest and leaderboard types reuse one icon container: they move it under a per-type parent, swap
 * text and sprite for the old or new style, and play a lock animation before the pointing hand
 * appears. PanelClicked sends the tap to the feature and hides the popup, while the solo type
 * starts its game by itself after three seconds.
 */
using System;
using System.Collections;
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;

public class LpFeatureUnlockPopup : PopupScreen
{
    /// <summary>
    /// Type codes arrive as parameters[0] or from GetUnlockType. In each OLD/NEW pair, OLD is
    /// derived when Experiments.MiniGames is 0 and NEW otherwise.
    /// </summary>
    public const int TYPE_QUEST_OLD = 0;
    public const int TYPE_QUEST_NEW = 1;
    public const int TYPE_LEADERBOARD_OLD = 2;
    public const int TYPE_LEADERBOARD_NEW = 3;
    public const int TYPE_DQ = 4;
    public const int TYPE_SOLO = 5;
    
    private const string QUEST_DESC = "Tap here to view your Quests!";
    private const string LEADERBOARD_DESC = "Tap here to view your position\n in the leaderboard";
    
    private const string QUEST_TEXT = "Quests";
    private const string LEADERBOARD_TEXT = "Leaderboard";
    
    
    
    /// <summary>
    /// The OLD sprites also get a custom scale and position in SetIconSprite, while the NEW ones
    /// keep the prefab's transform.
    /// </summary>
    [SerializeField] private AssetBundleReference<Sprite> QUEST_ICON_OLD;
    [SerializeField] private AssetBundleReference<Sprite> QUEST_ICON_NEW;
    [SerializeField] private AssetBundleReference<Sprite> LB_ICON_OLD;
    [SerializeField] private AssetBundleReference<Sprite> LB_ICON_NEW;

    
    [SerializeField] private GameObject dqFtue;
    [SerializeField] private GameObject homeFtue;
    [SerializeField] private GameObject handDq;
    [SerializeField] private GameObject handHome;
    [SerializeField] private WELRERENText desc;
    /// <summary>
    /// Indexed by GetIndex: 1 for quest types and 3 for leaderboard types, so at least four entries
    /// are needed.
    /// </summary>
    [SerializeField] private Transform[] parents;
    
    [SerializeField] private GameObject iconContainer; //parent of all icons
    [SerializeField] private WELRERENImage iconImage;
    [SerializeField] private WELRERENText iconTextOld;
    [SerializeField] private WELRERENText iconTextNew;
    [SerializeField] private GameObject lockIcon;
    [SerializeField] private GameObject popupBackground;
    /// <summary>
    /// Set once in Initialize, before Setup and SendViewTracking read it, and read again on every
    /// click.
    /// </summary>
    private int unlockType;

    
    /// <summary>
    /// This is static, so it is shared by all instances. It fires when the DQ panel is tapped and
    /// when the solo game starts.
    /// </summary>
    public static Action OnPanelClicked;

    public static void RaiseOnPanelClicked()
    {
        OnPanelClicked?.Invoke();
    }
    
    /// <summary>
    /// An explicit type wins over the derived one. parameters[0] must be a boxed int, or the
    /// unboxing cast throws. Setup runs before base.Initialize, so the layout is ready when the
    /// base screen finishes initializing.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            unlockType = (int) parameters[0];
        }
        else
        {
            unlockType = GetUnlockType();
        }
        
        Setup();
        
        LevelProgressionManager.ShowUnlockFtue = LevelFtue.None;
        LevelProgressionManager.ToggleFtueSeenList(LevelProgressionManager.CurrentLevel,true);
        
        SendViewTracking();
        
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Level 2 gives a quest type (0 or 1) and level 6 a leaderboard type (2 or 3). Level 4 and
    /// every other level give solo (5), so TYPE_DQ only ever comes from parameters.
    /// </summary>
    private int GetUnlockType()
    {
        if (LevelProgressionManager.CurrentLevel == 2)
        {
            if (Experiments.MiniGames == 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        if (LevelProgressionManager.CurrentLevel == 6)
        {
            if (Experiments.MiniGames == 0)
            {
                return 2;
            }
            else
            {
                return 3;
            }          
        }

        if (LevelProgressionManager.CurrentLevel == 4)
        {
            return 5;
        }
        //Default Case
        return 5;
    }
    
    /// <summary>
    /// Turns off all three layouts first, so only the branch for this type shows. A value outside
    /// 0–5 leaves everything hidden.
    /// </summary>
    private void Setup()
    {
        lockIcon.SetActive(false);
        dqFtue.SetActive(false);
        homeFtue.SetActive(false);
        
        switch (unlockType)
        {
            case TYPE_DQ:
                dqFtue.SetActive(true);
                PlayHandAnim(handDq);
                break;
            case TYPE_QUEST_OLD:
            case TYPE_QUEST_NEW:
            case TYPE_LEADERBOARD_OLD:
            case TYPE_LEADERBOARD_NEW:
                homeFtue.SetActive(true);
                // For example, TYPE_LEADERBOARD_NEW gives index 3, so the icon container moves
                // under parents[3].
                int index = GetIndex();
                iconContainer.transform.SetParent(parents[index]);
                SetIconText();
                SetIconSprite();
                desc.text = GetDescText();
                // The lock is shown now, and PlayUnlockAnimation hides it again after its
                // one-second animation.
                lockIcon.SetActive(true);
                StartCoroutine(PlayUnlockAnimation(handHome,iconImage.gameObject));
                break;
            case TYPE_SOLO:
                // Solo has no branch in PanelClicked, so no tap is needed. After 3 seconds
                // StartSoloSeriesGame starts the game and hides the popup.
                SoloPlayYourMovePanel.RaiseOnPlayUnlockAnim();
                popupBackground.SetActive(true);
                Invoke(nameof(StartSoloSeriesGame),3);
                break;
        }
    }

    /// <summary>
    /// The fallback 2 is never reached from Setup, because only quest and leaderboard types call
    /// this.
    /// </summary>
    private int GetIndex()
    {
        switch (unlockType)
        {
            case TYPE_QUEST_OLD:
            case TYPE_QUEST_NEW:
                return 1;
            case TYPE_LEADERBOARD_OLD:
            case TYPE_LEADERBOARD_NEW:
                return 3;
        }
        return 2;
    }

    /// <summary>
    /// Only quest and leaderboard types call this. Other types get an empty string.
    /// </summary>
    private string GetDescText()
    {
        switch (unlockType)
        {
            case TYPE_QUEST_OLD:
            case TYPE_QUEST_NEW:
                return QUEST_DESC;
            case TYPE_LEADERBOARD_OLD:
            case TYPE_LEADERBOARD_NEW:
                return LEADERBOARD_DESC;
            default:
                return "";
        }
    }
    /// <summary>
    /// Both labels start hidden. The OLD style writes an upper-case word into one label, and the
    /// NEW style writes normal case into the other.
    /// </summary>
    private void SetIconText()
    {
        iconTextOld.gameObject.SetActive(false);
        iconTextNew.gameObject.SetActive(false);
        switch (unlockType)
        {
            case TYPE_QUEST_OLD:
                iconTextOld.gameObject.SetActive(true);
                iconTextOld.text = QUEST_TEXT.ToUpper();
                break;
            case TYPE_QUEST_NEW:
                iconTextNew.gameObject.SetActive(true);
                iconTextNew.text = QUEST_TEXT;
                break;
            case TYPE_LEADERBOARD_OLD:
                iconTextOld.gameObject.SetActive(true);
                iconTextOld.text = LEADERBOARD_TEXT.ToUpper();
                break;
            case TYPE_LEADERBOARD_NEW:
                iconTextNew.gameObject.SetActive(true);
                iconTextNew.text = LEADERBOARD_TEXT;
                break;
        }
    }

    /// <summary>
    /// OLD quest icons shrink to 0.7 and OLD leaderboard icons to 0.55, and both move up 15 units.
    /// NEW icons keep the prefab's transform.
    /// </summary>
    private void SetIconSprite()
    {
        switch (unlockType)
        {
            case TYPE_QUEST_OLD:
                iconImage.sprite = QUEST_ICON_OLD.GetAsset();
                iconImage.transform.localScale = Vector3.one * 0.7f;
                iconImage.transform.localPosition = new Vector3(0,15,0);
                break;
            case TYPE_QUEST_NEW:
                iconImage.sprite = QUEST_ICON_NEW.GetAsset();
                break;
            case TYPE_LEADERBOARD_OLD:
                iconImage.sprite = LB_ICON_OLD.GetAsset();
                iconImage.transform.localScale = Vector3.one * 0.55f;
                iconImage.transform.localPosition = new Vector3(0,15,0);
                break;
            case TYPE_LEADERBOARD_NEW:
                iconImage.sprite = LB_ICON_NEW.GetAsset();
                break;
        }

    }

    /// <summary>
    /// Starts an endless up-and-down bob toward local Y 0 over 0.6 s. The tween is never stopped
    /// here.
    /// </summary>
    private void PlayHandAnim(GameObject hand)
    {
        popupBackground.SetActive(true);
        hand.transform.DOLocalMoveY(0, 0.6f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).Play();
    }

    /// <summary>
    /// Waits at least one frame, runs the lock animator for one second, and then turns it off. It
    /// then swaps the lock for the bouncing hand and reveals the description.
    /// </summary>
    private IEnumerator PlayUnlockAnimation(GameObject hand, GameObject lockPanel)
    {
        var lockIconAnim = lockIcon.GetComponent<Animator>();
        yield return new WaitForSeconds(0);
        lockIconAnim.enabled = true;
        lockIconAnim.Play("");
        yield return new WaitForSeconds(1);
        lockIconAnim.enabled = false;
        
        lockIcon.SetActive(false);
        
        hand.SetActive(true);
        popupBackground.SetActive(true);
        
        // The description is shown through its parent object, which starts hidden and only appears
        // after the lock animation.
        desc.gameObject.transform.parent.gameObject.SetActive(true);
        hand.transform.DOLocalMoveY(20f, 0.6f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).Play();
    }
    
    /// <summary>
    /// Every tap plays a sound and ends in CheckHide. The DQ type is the one exception: when
    /// offline it hides early and returns.
    /// </summary>
    public void PanelClicked()
    {
        SoundController.data.playTap();
        switch (unlockType)
        {
            case TYPE_DQ:
                // This fires before the internet check, so listeners are notified even when the
                // game can't start.
                RaiseOnPanelClicked();
                // When offline, shows the no-internet notice and hides the popup, skipping both
                // the click tracking and the game start.
                if (!UIController.instance.CheckForInternet())
                {
                    UIController.instance.ShowInPlayNotif("","noInternet");
                    CheckHide();
                    return;
                }

                Track.TrackCounter(TrackingCategory.Dialog, "",
                    "", "qc_ftue_2", TrackingTag.Click, "",
                    TrackingMetadata.UserTriggered, "", "");

                // Resumes the first waiting game if there is one, otherwise starts a new random
                // game. The as-cast yields null if that entry is not a MultiPlayerGame.
                if (UIController.ymList.Count != 0)
                {
                    MultiPlayerGame multiPlayerGame = UIController.ymList[0] as MultiPlayerGame;
                    UIController.instance.ContinueGame(multiPlayerGame);
                }
                else
                {
                    UIController.instance.StartRandomGame("start", "game", false, false, "random_opponent","qc_ftue");
                }
                
                break;
            case TYPE_QUEST_OLD:
            case TYPE_QUEST_NEW:
                Track.TrackCounter(TrackingCategory.Dialog, "",
                    "", "qc_ftue_1", TrackingTag.Click, "",
                    TrackingMetadata.UserTriggered, "", "");
                UIController.instance.ShowQuestCenterScreen();
                break;
            case TYPE_LEADERBOARD_OLD:
            case TYPE_LEADERBOARD_NEW:
                Track.TrackCounter(TrackingCategory.Dialog, "",
                    "", "lb_footer_ftue", TrackingTag.Click, "",
                    TrackingMetadata.SystemTriggered, "", "");
                // Stores the open game on LeaderboardScreen before the leaderboard opens.
                if (GameController.currentGame != null)
                {
                    LeaderboardScreen.prevOpenMpGame = GameController.currentGame;
                }
                UIController.instance.LeaderboardButtonClicked();
                break;
        }
        CheckHide();
    }

    /// <summary>
    /// Called only through the delayed Invoke in Setup for TYPE_SOLO.
    /// </summary>
    private void StartSoloSeriesGame()
    {
        RaiseOnPanelClicked();
        SoloPlayManager.PanelClick(true);
        CheckHide();
    }

    /// <summary>
    /// Left empty, so the device back button does nothing and the popup closes only through its own
    /// handlers.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }
    
    /// <summary>
    /// Sends one view event per type, using the same labels as the click events in PanelClicked.
    /// Solo has only this view event.
    /// </summary>
    private void SendViewTracking()
    {
        switch (unlockType)
        {
            case TYPE_QUEST_OLD:
            case TYPE_QUEST_NEW:
                Track.TrackCounter(TrackingCategory.Dialog, "",
                    "", "qc_ftue_1", TrackingTag.View, "",
                    TrackingMetadata.UserTriggered, "", "");
                break;
            case TYPE_LEADERBOARD_OLD:
            case TYPE_LEADERBOARD_NEW:
                Track.TrackCounter(TrackingCategory.Dialog, "",
                    "", "lb_footer_ftue", TrackingTag.View, "",
                    TrackingMetadata.SystemTriggered, "", "");
                break; 
            case TYPE_DQ:
                Track.TrackCounter(TrackingCategory.Dialog, "",
                    "", "qc_ftue_2", TrackingTag.View, "",
                    TrackingMetadata.UserTriggered, "", "");
                break;
            case TYPE_SOLO:
                Track.TrackCounter(TrackingCategory.Dialog, "",
                    "", "solo_series_ftue_1", TrackingTag.View, "",
                    TrackingMetadata.SystemTriggered, "", "");
                break;
       
        } 
    }
}
