/*
 * Popup card showing an opponent's photo, first name, subscription icon and response-time badge,
 * with actions to start a game or open the full profile. Show caches the profile and bottom button
 * state, copies them into static fields, tracks the view and binds the play button. The play
 * handler and OnClickShowFullProfile then read that cached data, so Show must run first; intro and
 * outro use the shared slide-up animations.
 */
using DG.Tweening;
using WellaLor;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MotdProfileCard : WellaLor.PopupScreen
{
    private const string TRACKING_POPUP_TABLE_NAME = "dialog";
    private const int GAMEPLAY_SCREEN_ID = 3;

    /// <summary>
    /// Static, so the last Show call's refId, button state and play action are shared by every
    /// instance and outlive the popup.
    /// </summary>
    private static string prevRefId = string.Empty;
    public static string PrevRefId { get => prevRefId; set => prevRefId = value; }

    private static ProfileScreenV2.BottomButtonState prevBottomButtonState;
    public static ProfileScreenV2.BottomButtonState PrevBottomButtonState { get => prevBottomButtonState; set => prevBottomButtonState = value; }

    private static UnityEngine.Events.UnityAction prevButtonAction;
    public static UnityEngine.Events.UnityAction PrevButtonAction { get => prevButtonAction; set => prevButtonAction = value; }

    /// <summary>
    /// Bottom button state passed on to the full profile; each Show call replaces it, and it is
    /// PLAY until then.
    /// </summary>
    ProfileScreenV2.BottomButtonState fullProfileBottomButtonState = ProfileScreenV2.BottomButtonState.PLAY;

    [Space][Header("FOR ANIMATION")]
    [SerializeField] private Transform panel;
    [SerializeField] private Image background;

    [SerializeField] private Image oppImage;
    [SerializeField] private TMP_Text oppNameLetter;
    [SerializeField] private TMP_Text oppName;
    [SerializeField] private Image responseTimeBadge;

    [SerializeField] private Button playButton;

    [SerializeField] private QuestPanelProfileImage profile;

    private string trackOrder;

    private string source;
    private Library.PlayerInfo playerObj;

    private ProfileData _profileDataCache;

    public override BaseScreen Initialize(params object[] parameters)
    {
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopup(panel, background);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The caller's callback runs when the close tween completes.
        AnimationManager.Style.CloseSlideupPopup(panel, background).OnComplete(outroCallback.Invoke);
    }

    public void Show(ProfileData opponentPD, string src, int cardType = 0, UnityEngine.Events.UnityAction playFunction = null, string playerName = "", 
        ProfileScreenV2.BottomButtonState bbS = ProfileScreenV2.BottomButtonState.PLAY, FriendPanel.Type friendPanelType = FriendPanel.Type.None)
    {
        fullProfileBottomButtonState = bbS;
        _profileDataCache = opponentPD;
        prevRefId = _profileDataCache.RefId;
        prevBottomButtonState = bbS;
        prevButtonAction = playFunction;
        // Moving the card to the end of its parent's children draws it above its siblings.
        transform.SetAsLastSibling();
        source = src;
        // cardType 2 is tracked as "motd" and every other value as "profile_card";
        // OnClickShowFullProfile reuses this label.
        trackOrder = cardType == 2 ? "motd" : "profile_card";
        Track.TrackCounter(TRACKING_POPUP_TABLE_NAME, "", "", trackOrder, "view", src, "", "", "");

        LoadImage.instance.LoadLocalImage(oppImage.GetComponent<Image>(), oppNameLetter, opponentPD.RefId, opponentPD.FbId, opponentPD.Name, "", null, true, 5, gameObject, 0, true);
        // A non-empty playerName overrides the profile name; either way only the first name is
        // shown.
        if (!string.IsNullOrEmpty(playerName))
        {
            oppName.text = Util.getFirstName(playerName);
        }
        else
        {
            oppName.text = Util.getFirstName(opponentPD.Name);
        }
        if (profile != null)
        {
            profile.CheckAndShowSubscriptionIcon(opponentPD.RefId);
        }

        playerObj = new Library.PlayerInfo(opponentPD.Name, opponentPD.FbId, opponentPD.RefId);

        CheckAndShowResponseTimeBadge(opponentPD);

        playButton.onClick.RemoveAllListeners();
        // The closure captures this call's cardType; clearing the listeners first keeps a reshown
        // card from starting several games per tap.
        playButton.onClick.AddListener(() =>
        {
            PlayButtonClicked(cardType);
        });

        ClassifierDataTracking.UpdateOpponentProfileViewsCount(1);
    }

    /// <summary>
    /// Relies on Show having set playerObj and source.
    /// </summary>
    public void PlayButtonClicked(int cardType = 0, string track_o = "", string track_f = "", string track_g = "")
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet())
        {
            // No Internet
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            Track.TrackCounter(TRACKING_POPUP_TABLE_NAME, "", "", "profile_card", "play", source, playerObj.RefId, "", "");

            // Starts a game against the cached player under the "motd" source.
            UIController.instance.StartNewGame(playerObj, false, "motd");            
        }
    }

    /// <summary>
    /// Returns early for refIds ProfileScreenV2 rejects; the current game is passed along only from
    /// the gameplay screen and is null elsewhere.
    /// </summary>
    public void OnClickShowFullProfile()
    {
        if(!ProfileScreenV2.IsRefIdValidForProfile(_profileDataCache.RefId))
        {
            return;
        }
        MultiPlayerGame gameToPass = null;
        if (Util.CurScreen == GAMEPLAY_SCREEN_ID)
        {
            gameToPass = GameController.currentGame;
        }
        Track.TrackCounter(TRACKING_POPUP_TABLE_NAME, "", "", trackOrder, "opp_profile", source, "", "", "");
        UIController.instance.ShowOpponentProfile(_profileDataCache, gameToPass, fullProfileBottomButtonState, false, source);
    }

    private void CheckAndShowResponseTimeBadge(ProfileData pd)
    {
        // A null profile hides the badge instead of calling ResponseTimeTraining.
        if (pd == null)
        {
            responseTimeBadge.gameObject.SetActive(false);
            return;
        }

        ResponseTimeTraining.CheckAndShowResponseTimeBadge(pd.RefId, pd.TotalResponseTimePoints, responseTimeBadge);
    }

    /// <summary>
    /// Closing is left to the screen manager's back action after the tap sound.
    /// </summary>
    public void CrossButtonPressed()
    {
        SoundController.data.playTap();
        PSScreenManager.BackActionOnFocus();
    }
}
