/*
 * Fills one avatar slot with a name, a picture and optional status icons, from a refid looked up
 * in ProfileManager, from a full ProfileData, or from explicit id and name values. Every Setup
 * overload ends in LoadImageInternal, which loads the picture and then refreshes the subscriber
 * icon. ChangeToDefaultProfile and ChangeToSoloPlayProfile switch the outline and background
 * between themed palette colors and fixed solo-play colors.
 */
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class QuestPanelProfileImage : MonoBehaviour
{
    [SerializeField] Image playerImage = default;
    [SerializeField] TMPro.TMP_Text nameLetter = default;
    [SerializeField] TMPro.TMP_Text nameDisplay = default;
    [SerializeField] Image responseTimeBolt = default;
    [SerializeField] GameObject onlineIcon = default;
    [SerializeField] Button loadProfileButton = default;
    [SerializeField] GameObject subscriberIcon = default;
    [SerializeField] WELREREN.WELRERENImage outlineImage;
    [SerializeField] WELREREN.WELRERENImage backgroundImage;

    /// <summary>
    /// Does nothing without a name label. A name longer than 16 characters is trimmed to 16 before
    /// the first name is taken from it.
    /// </summary>
    public void SetupName(string name)
    {

        if (nameDisplay != null)
        {
            if (name.Length > 16)
            {
                name = Util.GetTrimmedName(name, 16);
            }
            nameDisplay.text = Util.getFirstName(name, true);
        }
    }

    public void Setup(string refid)
    {
        // An unknown refid leaves the slot unchanged.
        ProfileData pd = ProfileManager.GetProfileData(refid);
        if (pd != null)
        {
            SetupName(pd.Name);
            LoadImageInternal(pd.RefId, pd.FbId, pd.Name);
        }
    }

    public void Setup(ProfileData pd, bool fromMyProfile = false, string trackG = "", bool onlyFirstName = false)
    {
        // The optional components are null-checked, so this script works on prefabs that lack some
        // of them.
        if (responseTimeBolt != null)
        {
            ResponseTimeTraining.CheckAndShowResponseTimeBadge(pd.RefId, pd.TotalResponseTimePoints, responseTimeBolt);
        }

        if (loadProfileButton != null)
        {
            // The listener is replaced on every setup, and the click opens the opponent profile
            // only when the refid passes ProfileScreenV2's check.
            loadProfileButton.onClick.RemoveAllListeners();
            loadProfileButton.onClick.AddListener(() =>
            {
                if (ProfileScreenV2.IsRefIdValidForProfile(pd.RefId))
                {
                    SoundController.data.playTap();
                    Track.TrackCounter("main", "footer", "profile", "friends", "", "", "", "", "");

                    UIController.instance.ShowOpponentProfile(pd, null, ProfileScreenV2.BottomButtonState.PLAY, fromMyProfile, trackG);
                }
            });
        }

        if (onlineIcon != null)
        {
            onlineIcon.SetActive(pd.isOnline());
        }

        if (onlyFirstName)
        {
            // getFirstName runs here and then again inside SetupName.
            SetupName(Util.getFirstName(pd.Name, true));
        }
        else
        {
            SetupName(pd.Name);
        }
        LoadImageInternal(pd.RefId, pd.FbId, pd.Name);
    }

    public void Setup(string refId, string fbId, string name)
    {
        SetupName(name);
        LoadImageInternal(refId, fbId, name);
    }

    private void LoadImageInternal(string refId, string fbId, string name)
    {
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, refId, fbId, name);
        CheckAndShowSubscriptionIcon(refId);
    }

    public void CheckAndShowSubscriptionIcon(string refId)
    {
        if (subscriberIcon != null)
        {
            // Hiding the icon first keeps a reused slot from showing a previous player's icon. It
            // stays hidden when Experiments.Subscriptions is 0 or the profile is unknown.
            subscriberIcon.SetActive(false);
            if (Experiments.Subscriptions == 0)
            {
                return;
            }
            ProfileData pd = ProfileManager.GetProfileData(refId);
            if (pd != null)
            {
                // Shown only while the server time is before the subscription end.
                if (Game.ServerTime < pd.SubscriptionEndTime)
                {
                    subscriberIcon.SetActive(true);
                }
            }
        }
    }

    public void ChangeToDefaultProfile()
    {
        if (outlineImage != null && backgroundImage != null)
        {
            // After themedColor is set, OnThemedSetup applies it. The background sprite is
            // reloaded by name from an asset bundle.
            outlineImage.useTheme = true;
            outlineImage.themedColor = new WELRERENColorInPalette(WELREREN.WELRERENColorType.PrimAndSecd, WELREREN.WELRERENIndexInPalette._9);
            outlineImage.OnThemedSetup();
            
            backgroundImage.useTheme = true;
            backgroundImage.themedColor = new WELRERENColorInPalette(WELREREN.WELRERENColorType.Supporting, WELREREN.WELRERENIndexInPalette._4);
            backgroundImage.sprite = (Sprite)WarsAssetLoader.LoadAsset(backgroundImage.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Circle", "atlasbundlew");
            backgroundImage.OnThemedSetup();
        }
    }

    public void ChangeToSoloPlayProfile()
    {
        if (outlineImage != null && backgroundImage != null)
        {
            // Turning the theme off keeps these fixed colors and the sprite from being replaced by
            // palette colors.
            outlineImage.useTheme = false;
            outlineImage.color = SoloPlayManager.BOT_PROFILE_PIC_OUTLINE_COLOR;

            backgroundImage.useTheme = false;
            backgroundImage.color = Color.white;
            backgroundImage.sprite = SoloPlayManager.SoloPlayBackgroundSprite;
        }
    }
}
