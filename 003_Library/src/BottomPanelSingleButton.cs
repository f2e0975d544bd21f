/*
 * Drives one bottom-panel tab button by swapping its icons and text colour, binding its click to
 * one of two inspector events, showing up to three notification dots and dimming the enabled icon
 * while the lock icon is shown. Awake binds the unlocked action first, and ToggleButton and
 * RefreshButtonAction later clear and rebind it. isLocked is the only state kept here; it records
 * whether the alpha override is applied, so dimming and undimming each happen once per lock
 * change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using WELREREN;

public class BottomPanelSingleButton : MonoBehaviour
{
    [SerializeField] public GameObject enabledIcon;
    [SerializeField] GameObject disabledIcon;
    [SerializeField] TMPro.TMP_Text tmpText;
    [SerializeField] GameObject notifDot;
    [SerializeField] GameObject notifDotAlternate;
    [SerializeField] GameObject notifDotAdditional;
    [SerializeField] Button thisButton;
    [SerializeField] GameObject LockedIcon;
    [SerializeField] UnityEngine.Events.UnityEvent lpUnlockedAction;
    [SerializeField] UnityEngine.Events.UnityEvent lpLockedAction;
    /// <summary>
    /// Colours come in two pairs: the first is used when events are disabled, the second
    /// (ENABLED_COLOR_2 is white at alpha 168 of 255, about 66%) when events are enabled.
    /// </summary>
    Color32 ENABLED_COLOR = Constants.COLOR_TEXT_WHITE;
    Color32 ENABLED_COLOR_2 = new Color32(255, 255, 255, 168);
    Color32 DISABLED_COLOR = new Color32(255, 228, 93, 255);
    Color32 DISABLED_COLOR_2 = new Color32(253, 234, 70, 255);

    /// <summary>
    /// True only while SetAlphaForEnabledIcon has applied the alpha override; ToggleLockedIcon
    /// compares against it so it acts only on changes.
    /// </summary>
    private bool isLocked = false;

    public TMPro.TMP_Text TmpText
    {
        get { return tmpText; }
    }

    public Button ThisButton
    {
        get { return thisButton; }
    }

    public void ToggleButton(bool value, bool plpValue = false)
    {
        RefreshButtonAction(plpValue);
        if (enabledIcon != null)
        {
            enabledIcon.SetActive(value);
        }
        if (disabledIcon != null)
        {
            disabledIcon.SetActive(!value);
        }

        // With events off, the Button component is disabled along with the colour change; with
        // events on, the button stays clickable whatever value is, and only the second colour pair
        // changes.
        if (!EventsDataManager.IsEventsEnabled)
        {
            thisButton.enabled = value;
            tmpText.color = value ? ENABLED_COLOR : DISABLED_COLOR;
        }
        else
        {
            tmpText.color = value ? ENABLED_COLOR_2 : DISABLED_COLOR_2;
        }
    }

    public void RefreshButtonAction(bool value)
    {
        // RemoveAllListeners drops runtime listeners, including the one Awake added, so repeated
        // calls never stack handlers. With the feature off, value is ignored and the unlocked
        // action is always bound.
        if (!LevelProgressionManager.IsFeatureOn)
        {
            thisButton.onClick.RemoveAllListeners();
            thisButton.onClick.AddListener(lpUnlockedAction.Invoke);
        }
        else
        {
            thisButton.onClick.RemoveAllListeners();
            if (value)
                thisButton.onClick.AddListener(lpLockedAction.Invoke);
            else
                thisButton.onClick.AddListener(lpUnlockedAction.Invoke);
        }
    }

    public void Awake()
    {
        thisButton.onClick.AddListener(lpUnlockedAction.Invoke);
    }

    public void ToggleNotifDot(bool value, bool toggleAlternate = false)
    {
        if (notifDot != null)
        {
            notifDot.SetActive(value);
        }
        // The alternate dot follows value only when toggleAlternate is true; the additional dot is
        // never touched here.
        if (toggleAlternate && notifDotAlternate != null)
        {
            notifDotAlternate.SetActive(value);
        }
    }

    public void SwitchToAlternateNotifAndShow(bool val)
    {
        // Makes the two dots mutually exclusive: val true shows the alternate and hides the main
        // dot. If either is unassigned, nothing changes and an error is logged.
        if (notifDot != null && notifDotAlternate != null)
        {
            notifDotAlternate.SetActive(val);
            notifDot.SetActive(!val);
        }
        else
        {
            Debug.LogError("Either alternate notif or notif is null.");
        }
    }

    public void ToggleAdditionalNotif(bool value)
    {
        if (notifDotAdditional != null)
        {
            notifDotAdditional.SetActive(value);
        }
    }

    public void ToggleAlternateNotif(bool value)
    {
        if (notifDotAlternate != null)
        {
            notifDotAlternate.SetActive(value);
        }
    }

    public bool IsNotifDotEnabled()
    {
        if (notifDot != null && notifDot.activeSelf)
        {
            return true;
        }
        return false;
    }

    public bool IsNotifDotAlternateActive()
    {
        if (notifDotAlternate != null && notifDotAlternate.activeSelf)
        {
            return true;
        }
        return false;
    }

    public bool IsNotifDotAdditionalActive()
    {
        if (notifDotAdditional != null && notifDotAdditional.activeSelf)
        {
            return true;
        }
        return false;
    }

    public bool IsAnyJewelNotifActive()
    {
        // Uses activeSelf, so a dot counts as shown even when a parent object is inactive.
        if (IsNotifDotEnabled())
        {
            return true;
        }
        if (IsNotifDotAlternateActive())
        {
            return true;
        }
        if (IsNotifDotAdditionalActive())
        {
            return true;
        }
        return false;
    }

    public void ToggleLockedIcon(bool enableLock)
    {
        // With level progression off, the lock is always cleared, whatever the caller asked.
        if (!LevelProgressionManager.IsFeatureOn)
        {
            enableLock = false;
        }

        if (LockedIcon != null)
        {
            LockedIcon.SetActive(enableLock);

            // Dimming happens only on the change from unlocked to locked, when
            // Experiments.MiniGames is 0 and an enabled icon exists, so a repeated lock call does
            // not reapply it.
            if (!isLocked && enableLock==true && Experiments.MiniGames == 0
                && enabledIcon != null)
            {
                SetAlphaForEnabledIcon(true);
            }

            // Needs no null check: isLocked can only be true after the dimming branch ran with
            // enabledIcon present.
            if (isLocked && enableLock==false)
            {
                SetAlphaForEnabledIcon(false);
            }
        }
    }

    /// <summary>
    /// Expects a WELRERENImage on enabledIcon. OnThemedSetup reapplies the themed colour so the alpha
    /// override takes effect.
    /// </summary>
    private void SetAlphaForEnabledIcon(bool isIconLocked)
    {
        if (isIconLocked)
        {
            var enabledWelreRenImage = enabledIcon.GetComponent<WELRERENImage>();
            enabledWelreRenImage.themedColor.overrideAlphaValue = true;
            enabledWelreRenImage.themedColor.alphaPercent = 50;
            enabledWelreRenImage.OnThemedSetup();
            isLocked = true;
        }
        else
        {
            var enabledWelreRenImage = enabledIcon.GetComponent<WELRERENImage>();
            // Only the override flag is cleared; alphaPercent stays at 50.
            enabledWelreRenImage.themedColor.overrideAlphaValue=false;
            enabledWelreRenImage.OnThemedSetup();
            isLocked = false;
        }
    }
}
