/*
 * Drives an invite popup that offers a share link through several channels and records analytics
 * for each view, close and share. Initialize first runs the invite-timing bookkeeping in
 * PlayerPrefs. It then calls init, which picks the design variant to show, stores the popup type
 * and tracking tag, and builds the share text and link that the share handlers send later. The
 * type kept in popuptypeID and the "pop_N" label in popuptype decide which tracking events each
 * handler fires. Opening and closing use slide-up animations, and CloseMysterBoxPopup logs the
 * close before dismissing the popup.
 */
using DG.Tweening;
using WellaLor;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//Handles the home panel MysteryBox based invite popup
public class MysteryBoxDescPopup : PopupScreen
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static MysteryBoxDescPopup instance;

    public const int POPUP_TYPE_HOME_PANEL_INVITE = 0;
    public const int POPUP_TYPE_CONTACT_INVITE = 1;
    public const int POPUP_TYPE_SEND_CHALLENGE_INVITE = 2;
    public const int POPUP_TYPE_HOME_PANEL_CUSTOM_INVITE = 3;
    public const int POPUP_TYPE_AUTO_TRIGGER_POPUP = 4;

    /// <summary>
    /// Invoke finds the method by this string at run time, so it must match the name of
    /// RequestContactPermission exactly; renaming that method without changing this constant makes
    /// the delayed call fail.
    /// </summary>
    const string INVOKE_METHOD_FOR_CONTACT_REQUEST_PERMISSION = "RequestContactPermission";

    private GameObject screen;
    public GameObject Screen
    { get { return screen; } }

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public TMP_Text buttonText;
    public TMP_Text descText;
    public TMP_Text titleText;
    public Button mainButton;
    public GameObject panel;
    public Image overLay;

    /// <summary>
    /// Popup type given to init; the share and close handlers compare it with
    /// POPUP_TYPE_AUTO_TRIGGER_POPUP to choose the "auto_pop" events.
    /// </summary>
    int popuptypeID;

    float INVOKE_METHOD_DURATION = 0.2f;

    /// <summary>
    /// Tracking tag given to init; it is sent as the first value of the generic close event and of
    /// SendClickTracking.
    /// </summary>
    string track_g = string.Empty;

    private string shareMessage;

    private string shareUrl;

    [Header("Popup types")]
    public GameObject[] popUpTypes;

    /// <summary>
    /// Label "pop_N" naming the design variant shown, where N is the stored rotation index plus
    /// one; it is attached to view and close events.
    /// </summary>
    string popuptype;

    private void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        screen = gameObject;
        // Once the slide-up tween completes, ResetScaleAndPosition puts the root transform back to
        // unit scale and zero position.
        AnimationManager.Style.AnimateSlideupPopupNew(panel, overLay).OnComplete(ResetScaleAndPosition);
    }

    private void ResetScaleAndPosition()
    {
        screen.transform.localScale = Vector3.one;
        screen.transform.localPosition = Vector3.zero;
        // Zero offsets place the rectangle's edges exactly on its anchors, so with stretched
        // anchors the popup fills its parent.
        screen.transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        screen.transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
    }

    // Overriding the Intialize to pass custom object
    public override BaseScreen Initialize(params object[] parameters)
    {
        // Runs before init, so the cooldown bookkeeping happens on every opening whatever
        // parameters are passed.
        UpdatePlayerPrefs();
        // Two or more parameters give the type and the tracking tag. A single parameter is taken
        // as the tag and the type becomes -1, which init logs as an error. With no parameters init
        // is not called, and the state from the previous opening stays.
        if (parameters.Length > 1) {
            init((int)parameters[0], (string)parameters[1]);
        }
        else if(parameters.Length > 0)
        {
            init(-1, (string)parameters[0]);
        }
        return base.Initialize(parameters);
    }

    void UpdatePlayerPrefs()
    {
        // First qualifying opening: once the turn count reaches the first-view count and no
        // timestamp exists, the next allowed time is set to now plus the cooldown hours in
        // seconds. Example: a cooldown of 24 gives now + 86400.
        if(Game.TotalTurnCount >= Runtime.InvitePopupFirstViewCount && !PlayerPrefs.HasKey("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP"))
        {
            PlayerPrefs.SetInt("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP", (int)PSUtil.GetCurrentTimestamp() + Runtime.InvitePopupConsecutiveCoolDownTime * 3600);
            PlayerPrefs.Save();
        }
        else
        {
            if (PlayerPrefs.HasKey("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP"))
            {
                if(PlayerPrefs.HasKey("PLAYERPREF_KEY_INVITEFLOW_POPUP_CONSECUTIVE_COUNT"))
                {
                    // The threshold is cleared and a fresh cooldown started only when the stored
                    // time has passed and the turn count has risen by the consecutive view count
                    // past the stored threshold. Example: threshold 30 with a view count of 5
                    // needs 35 turns.
                    if(PSUtil.GetCurrentTimestamp() >= PlayerPrefs.GetInt("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP"))
                    {
                        int thresholdValue = PlayerPrefs.GetInt("PLAYERPREF_KEY_INVITEFLOW_POPUP_CONSECUTIVE_COUNT");

                        if(Game.TotalTurnCount >= thresholdValue + Runtime.InvitePopupConsecutiveViewCount)
                        {
                            //check cooldown time has comed as well
                            PlayerPrefs.DeleteKey("PLAYERPREF_KEY_INVITEFLOW_POPUP_CONSECUTIVE_COUNT");
                            PlayerPrefs.SetInt("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP", (int)PSUtil.GetCurrentTimestamp() + Runtime.InvitePopupConsecutiveCoolDownTime * 3600);
                            PlayerPrefs.Save();
                        }
                    }
                }
            }
        }
        PlayerPrefs.Save();
    }
    /// Creates the popup
    /// <param name="popupType">
    //0 =  Home screen panel invite
    //1 =  from contact in-game
    //2 =  from prefilled challenges
    //3 =  friend status shared functionality
    //</param>
    public void init(int popupType = -1, string track_g = "")
    {
        // The label is read before the design rotation advances, so it names the design shown.
        // Example: stored 0 gives "pop_1", shows design 0 and stores 1.
        popuptype = "pop_" + (PlayerPrefs.GetInt("INVITE_FLOW_POPUP_TYPE") + 1).ToString();

        // Runs before popuptypeID is assigned below, so its auto-trigger check sees the type from
        // the previous init, or 0 on the first call.
        UpdatePopupType();

        popuptypeID = popupType;

        this.track_g = track_g;

        // Clears listeners left from an earlier init so they don't fire again on this button.
        if (mainButton != null)
            mainButton.onClick.RemoveAllListeners();

        // The trailing space separates text from link where the two are concatenated (WhatsApp,
        // SMS, native share); Messenger and Facebook receive them as separate arguments.
        shareMessage = Library.Strings.DYNAMIC_LINK_TEXT + " ";
        shareUrl = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");

        if (popupType == POPUP_TYPE_AUTO_TRIGGER_POPUP)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "view", new object[] {
                "auto_pop",
                popuptype,
                "",
                ""
            });
        }

        popuptypeID = popupType;

        // Only the home panel type logs a view here; the auto-trigger view was already logged
        // above. Values without a case, such as -1 and 3, reach the default branch and are logged
        // as errors.
        switch (popupType)
        {
            // Home screen panel invite
            case POPUP_TYPE_HOME_PANEL_INVITE:
                
                //Setup invite flow for home screen and friends screen
                CheckAndSetInviteFlow();

                break;

            // from contact in-game
            case POPUP_TYPE_CONTACT_INVITE:
                break;

            // from prefilled challenges
            case POPUP_TYPE_SEND_CHALLENGE_INVITE:
                break;

            case POPUP_TYPE_AUTO_TRIGGER_POPUP:

                break;

            default:
                Debug.LogError("Wrong popup type passed :" + popupType);
                break;
        }
    }

    void CheckAndSetInviteFlow()
    {
        // Screen 2 logs the view as "home" and screen 7 as "friends"; any other screen logs
        // nothing.
        if(Util.CurScreen == 2)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "view", new object[] {
                "home",
                popuptype,
                "",
                ""
            });
        }
        else if (Util.CurScreen == 7)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "view", new object[] {
                "friends",
                popuptype,
                "",
                ""
            });
        }
    }

    public void CloseMysterBoxPopup()
    {
        // The generic close event carries the tag from init. A second event follows with the
        // source, where every screen other than 2 counts as "friends", and auto-triggered popups
        // add a third.
        Track.TrackCounter("dialog", "", "", "invite_channels", "close", new object[] {
            track_g,
            "",
            "",
            ""
        });
        if (Util.CurScreen == 2)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "close", new object[] {
                "home",
                popuptype,
                "",
                ""
            });
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "close", new object[] {
                "friends",
                popuptype,
                "",
                ""
            });
        }

        if(popuptypeID == POPUP_TYPE_AUTO_TRIGGER_POPUP)
        Track.TrackCounter("dialog", "", "", "invite_channels", "close", new object[] {
            "auto_pop",
            popuptype,
            "",
            ""
        });

        // The popup is dismissed through the same handler as the hardware back button, after all
        // close events are sent.
        HardwareBackButtonPressed();
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The callback runs only when the closing tween completes, so whatever it does waits until
        // the popup has slid out.
        AnimationManager.Style.CloseSlideupPopupNew(panel, overLay).OnComplete(() => outroCallback());
    }

    void SendClickTracking()
    {
        Track.TrackCounter("dialog", "", "", "invite_flow", "invite", new object[] {
                track_g,
                "",
                "",
                ""
        });
    }

    void RequestForContactPermission()
    {
        // Delays RequestContactPermission by INVOKE_METHOD_DURATION seconds (0.2) rather than
        // calling it at once.
        Invoke(INVOKE_METHOD_FOR_CONTACT_REQUEST_PERMISSION, INVOKE_METHOD_DURATION);
    }

    void RequestContactPermission()
    {
        Util.RequestForContactPermission(21);
    }

    #region POPUP_CLICKS

    public void ShareToMessenger()
    {
        // Source priority: an auto-triggered popup logs "auto_pop" with the design label whatever
        // the screen. Otherwise screen 2 logs "home" and screen 7 "friends" with an empty label,
        // and other screens log nothing. Every share handler below uses the same order.
        if(popuptypeID == POPUP_TYPE_AUTO_TRIGGER_POPUP)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "messenger", new object[] {
                "auto_pop",
                popuptype,
                "",
                ""
            });
        }
        else if (Util.CurScreen == 2)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "messenger", new object[] {
                "home",
                "",
                "",
                ""
            });
        }
        else if (Util.CurScreen == 7)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "messenger", new object[] {
                "friends",
                "",
                "",
                ""
            });
        }

        // Each share tap advances the weekly quest before the share is launched.
        UpdateQuestInvite();
        // Passes the Android package id of Messenger as the share target, with link and text as
        // separate arguments.
        Util.ShareTo("com.facebook.orca", shareUrl, shareMessage);

    }


    public void ShareToWhatsAPP()
    {
        if (popuptypeID == POPUP_TYPE_AUTO_TRIGGER_POPUP)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "whatsapp", new object[] {
                "auto_pop",
                popuptype,
                "",
                ""
            });
        }
        else if (Util.CurScreen == 2)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "whatsapp", new object[] {
                "home",
                "",
                "",
                ""
            });
        }
        else if (Util.CurScreen == 7)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "whatsapp", new object[] {
                "friends",
                "",
                "",
                ""
            });
        }

        UpdateQuestInvite();
        // Text and link go out as one string.
        Util.SendWhatsAppMessage(shareMessage + shareUrl);
    }

    public void ShareToFacebook()
    {
        if (popuptypeID == POPUP_TYPE_AUTO_TRIGGER_POPUP)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "fb", new object[] {
                "auto_pop",
                popuptype,
                "",
                ""
            });
        }
        else if (Util.CurScreen == 2)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "fb", new object[] {
                "home",
                "",
                "",
                ""
            });
        }
        else if (Util.CurScreen == 7)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "fb", new object[] {
                "friends",
                "",
                "",
                ""
            });
        }

        UpdateQuestInvite();
        // Same path as Messenger, with the Facebook app's package id as the target.
        Util.ShareTo("com.facebook.katana", shareUrl, shareMessage);
    }

    public void ShareToSMS()
    {
        if (popuptypeID == POPUP_TYPE_AUTO_TRIGGER_POPUP)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "sms", new object[] {
                "auto_pop",
                popuptype,
                "",
                ""
            });
        }
        else if (Util.CurScreen == 2)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "sms", new object[] {
                "home",
                "",
                "",
                ""
            });
        }
        else if (Util.CurScreen == 7)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "sms", new object[] {
                "friends",
                "",
                "",
                ""
            });
        }
        UpdateQuestInvite();
        // Text and link go out as one string in the message body.
        Util.SendTextMessage(shareMessage + shareUrl);
    }

    public void OtherShare()
    {
        if (popuptypeID == POPUP_TYPE_AUTO_TRIGGER_POPUP)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "more", new object[] {
                "auto_pop",
                popuptype,
                "",
                ""
            });
        }
        else if (Util.CurScreen == 2)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "more", new object[] {
                "home",
                "",
                "",
                ""
            });
        }
        else if (Util.CurScreen == 7)
        {
            Track.TrackCounter("dialog", "", "", "invite_channels", "more", new object[] {
                "friends",
                "",
                "",
                ""
            });
        }

        UpdateQuestInvite();
        // Sends the combined text and link with "game_board" as the second argument.
        Util.OpenNativeShareDialog(shareMessage + shareUrl, "game_board");
    }

    void UpdateQuestInvite()
    {
        // Every share channel goes through here, so each tap counts once toward task 4 of the
        // weekly quests.
        Game.UpdateWeeklyQuestTaskProgress(4, null);
        Game.QuestUpdateInProgress = false;
    }

    #endregion
    #region HELPER METHODS

    void UpdatePopupType()
    {
        // Rotation happens when the popup is auto-triggered or there is more than one design; with
        // a single design on any other type, nothing is activated or stored.
        if(popuptypeID == POPUP_TYPE_AUTO_TRIGGER_POPUP || popUpTypes.Length > 1)
        {
            //Update the popup type property
            if (PlayerPrefs.HasKey("INVITE_FLOW_POPUP_TYPE"))
            {
                int currentPopupType = PlayerPrefs.GetInt("INVITE_FLOW_POPUP_TYPE");

                //De active the objects objects of popuptypes
                for (int i = 0; i < popUpTypes.Length; i++)
                {
                    if (i == currentPopupType)
                        popUpTypes[currentPopupType].SetActive(true);
                    else
                        popUpTypes[i].SetActive(false);
                }

                // Advances with wrap-around. Example with 3 designs: stored 2 shows design 2 and
                // stores 0; stored 0 shows design 0 and stores 1.
                currentPopupType = currentPopupType + 1;

                if (currentPopupType > popUpTypes.Length - 1)
                    PlayerPrefs.SetInt("INVITE_FLOW_POPUP_TYPE", 0);
                else
                    PlayerPrefs.SetInt("INVITE_FLOW_POPUP_TYPE", currentPopupType);
            }
            else
            {
                // First rotation shows design 0 and stores 1; other designs keep their current
                // active state.
                if (popUpTypes.Length > 0)
                    popUpTypes[0].SetActive(true);
                PlayerPrefs.SetInt("INVITE_FLOW_POPUP_TYPE", 1);
            }

            PlayerPrefs.Save();
        }

    }
    #endregion
}
