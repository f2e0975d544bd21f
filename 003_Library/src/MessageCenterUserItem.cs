/*
 * Drives one row of the message center list. SetupLayout fills in the name, picture and online
 * icon from a profile and wires both buttons to OnActionClick. In the ask section, the whole-panel
 * button instead toggles a selection tick and reports each change to MessageCenter. Taking an
 * action shrinks the row and destroys it after telling MessageCenter it was removed. A successful
 * ask fades and collapses the row instead, and disables the ask section once no rows remain.
 * PanelState greys out or restores the buttons for a section.
 */
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MessageCenterUserItem : MonoBehaviour
{

    /// <summary>
    /// Gradient pairs per token kind, set in the Inspector; the setup methods below theme the
    /// action button from palette entries instead.
    /// </summary>
    [SerializeField] public GradientColors helpTokenColor;
    [SerializeField] public GradientColors claimTokenColor;

    [System.Serializable]
    public class GradientColors
    {
        public Color color1;
        public Color color2;
    }

    [Header("User Data References")]
    public MessageCenterToken tokenData;
    public string refid;

    [Header("Component References")]
    public Image toggleBG;

    public Image toggleActive;
    public Image toggleTick;
    public GameObject bottomLine;
    public RectTransform content;
    public RectTransform userImageObject;
    public GameObject onlineIcon;
    public LayoutElement layoutElement;
    public Button panelAction;
    public Button action;
    public TMP_Text actionText;
    public WELRERENGradient actionGradient;
    public Image userImage;
    public TMP_Text userNameLetter;
    public TMP_Text userName;

    [Header("Colors")]
    public Color toggleBorderColor;
    public Color toggleBGColor;

    public Color toggleActiveColor1;
    public Color toggleActiveColor2;

    /// <summary>
    /// Set by SetupLayout and read by OnActionClick, which ignores ask-section taps while the
    /// contextual FTUE panel is showing.
    /// </summary>
    public MessageCenter.SectionType type;
    /// <summary>
    /// Selection state flipped by SetupToggleState; the tick image follows it.
    /// </summary>
    public bool toggled = false;

    private const string HELP_SECTION_PANEL_TEXT = "needs your help!";

    /// <summary>
    /// Both buttons get OnActionClick first, so SetupForAskFriendsSection can then swap the panel
    /// listener for the ask section; calling it earlier would leave OnActionClick attached.
    /// RemoveAllListeners stops a re-set-up row from running a handler twice. action and onlineIcon
    /// are optional and null-checked, but pd is used unchecked.
    /// </summary>
    public void SetupLayout(MessageCenter.SectionType sectionType, ProfileData pd)
    {
        type = sectionType;

        if (action != null)
        {
            action.onClick.RemoveAllListeners();
            action.onClick.AddListener(OnActionClick);
            action.gameObject.SetActive(true);
        }

        panelAction.onClick.RemoveAllListeners();
        panelAction.onClick.AddListener(OnActionClick);

        if (onlineIcon != null)
        {
            onlineIcon.SetActive(pd.isOnline());
        }

        if (sectionType == MessageCenter.SectionType.ClaimSection)
        {
            SetupForClaimSection();
        }
        else if (sectionType == MessageCenter.SectionType.HelpSection)
        {
            SetupForHelpSection();
        }
        else if (sectionType == MessageCenter.SectionType.AskSection)
        {
            SetupForAskFriendsSection();
        }

        userName.text = Util.getFirstName( pd.Name, true);
        userImageObject.gameObject.GetComponent<QuestPanelProfileImage>().CheckAndShowSubscriptionIcon(pd.RefId);
        LoadImage.instance.LoadLocalImage(userImage, userNameLetter, pd.RefId, pd.FbId, pd.Name);
    }

    /// <summary>
    /// A tap while the FTUE panel is shown hides that panel and still toggles the row.
    /// </summary>
    public void AskFriendPanelClicked()
    {
        //Guard against FTUE interactions
        if (MessageCenter.instance != null && MessageCenter.instance.contextualFtuePanel != null
            && MessageCenter.instance.contextualFtuePanel.activeSelf)
        {
            MessageCenter.instance.HideFTUEPanel();
        }
        
        SoundController.data.playTap();
        SetupToggleState();
    }

    /// <summary>
    /// Flips the state and mirrors it on the tick: an untoggled row shows the tick and becomes
    /// toggled before MessageCenter.OnSelectOrDeselect runs.
    /// </summary>
    public void SetupToggleState()
    {
        if (toggled)
        {
            ToggleDisabled();
            toggled = false;
        }
        else
        {
            ToggleEnabled();
            toggled = true;
        }
        MessageCenter.instance.OnSelectOrDeselect();
    }

    /// <summary>
    /// Assigns the action gradient's two palette entries and reapplies them with OnThemedSetup;
    /// PanelState calls this to restore the colors after greying.
    /// </summary>
    public void SetupForHelpSection()
    {
        actionGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._1);
        actionGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._2);
        actionGradient.OnThemedSetup();
    }

    public void SetupForClaimSection()
    {
        actionGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._5);
        actionGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._6);
        actionGradient.OnThemedSetup();
    }

    public void SetupForAskFriendsSection()
    {
        panelAction.onClick.RemoveAllListeners();
        panelAction.onClick.AddListener(AskFriendPanelClicked);
    }

    public void ToggleEnabled()
    {
        toggleTick.gameObject.SetActive(true);
    }

    public void ToggleDisabled()
    {
        toggleTick.gameObject.SetActive(false);
    }

    public void OnActionClick()
    {
        SoundController.data.playTap();
        //To prevent FTUE interations in Ask Friends
        if(type == MessageCenter.SectionType.AskSection && MessageCenter.instance != null
            && MessageCenter.instance.contextualFtuePanel != null
            && MessageCenter.instance.contextualFtuePanel.activeSelf)
        {
            return;
        }

        if (UIController.instance.CheckForInternet())
        {
            // Both buttons are turned off first so a second tap during the shrink cannot run the
            // action twice. The action button is optional, so it is null-checked.
            panelAction.enabled = false;
            if (action != null) action.enabled = false;

            // MessageCenter is told right away, not when the animation ends. The row is destroyed
            // only after a 0.15 s image shrink followed by a 0.15 s height collapse, about 0.3 s
            // in all.
            MessageCenter.instance.OnChildRemoved(this);
            if (action != null)
            {
                action.transform.DOScale(Vector2.zero, 0.15f);
            }
			userImageObject.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.15f).OnComplete(() =>
			{
				layoutElement.DOPreferredSize(new Vector2(layoutElement.preferredWidth, 0f), 0.15f).SetEase(Ease.OutQuad).OnComplete(() => Destroy(gameObject));
			});
        }
        else
        {
            // Without internet the buttons stay enabled, so the tap can be retried.
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }

    }

    /// <summary>
    /// The row leaves friendsUserObjects before the 0.4 s fade, so the count check in the
    /// completion already excludes it; with one row left, the count is 0 when the collapse ends and
    /// the ask section is disabled. The CanvasGroup is optional.
    /// </summary>
    public void OnAskedFriend()
    {
        /* Remove the user from the Ask Friend list on help request being successful */
        MessageCenter.instance.friendsUserObjects.Remove(this);

        CanvasGroup cg = GetComponent<CanvasGroup>();
        if (cg != null)
        {
            cg.DOFade(0, 0.4f);
        }

        layoutElement.DOPreferredSize(new Vector2(layoutElement.preferredWidth, 0f), 0.4f).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            Destroy(gameObject);
            if (MessageCenter.instance.friendsUserObjects.Count == 0)
            {
                MessageCenter.instance.DisableAskFriendSection();
            }
        });

    }

    /// <summary>
    /// Integer division truncates at each step. For 7,500 s elapsed: 0 days, not under 3,600, and
    /// 7500/3600 = 2, giving "2 hours ago!". For 90 s, minutes is 1, giving "1 minute ago!". Any
    /// 86,400 s or more gives "yesterday!" whatever the day count.
    /// </summary>
    private string GetTime(long time)
    {
        int secondsElapsed = (int)(Game.ServerTime - time);

        int remaining = secondsElapsed / 3600 / 24;
        if (remaining == 0)
        {
            if (secondsElapsed < 3600)
            {
                int minutes = (secondsElapsed / 60);
                if (minutes <= 1)
                {
                    return "1 minute ago!";
                }
                else
                {
                    return (minutes.ToString() + " minutes ago!");
                }
            }

            remaining = secondsElapsed / 3600;
            if (remaining <= 1)
            {
                return "1 hour ago!";
            }
            else
            {
                return (remaining.ToString() + " hours ago!");
            }
        }
        else
        {
            return "yesterday!";
        }
    }

    /// <summary>
    /// Does nothing for rows without an action button, not even for the panel button. Disabling
    /// makes both buttons non-interactable, turns the text white and applies Gradients1 entries.
    /// Enabling re-themes only the help and claim sections; the ask section just regains
    /// interactivity.
    /// </summary>
    public void PanelState(MessageCenter.SectionType sectionType, bool enabled = false)
    {
        if (action != null)
        {
            if (enabled == false)
            {
                if (action != null)
                {
                    actionText.color = Color.white;
                }
                action.interactable = false;

                actionGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
                actionGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
                actionGradient.OnThemedSetup();

                panelAction.interactable = false;
            }

            else
            {
                action.interactable = true;
                panelAction.interactable = true;

                if (sectionType == MessageCenter.SectionType.HelpSection)
                {
                    SetupForHelpSection();
                }
                else if (sectionType == MessageCenter.SectionType.ClaimSection)
                {
                    SetupForClaimSection();
                }
            }
        }
    }
}
