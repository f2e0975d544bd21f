/*
 * Celebration popup shown when the player reaches a new response-time rank. Awake snaps the root,
 * badge panel, badge and rays to a hidden starting state and queues the reveal tweens at once.
 * Initialize runs Init, which fills the rank text, player details and bolt placeholders and builds
 * the screenshot name and share strings. The share buttons all reuse those prepared values, so
 * Init must run before any of them. Back hides the screen, passes the stored mystery box type to
 * the static callback if one is set, and returns control through CheckHide.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;
using Coffee.UIExtensions;
using WELREREN;
using System;
using WellaLor;
using System.Text;

public class ResponseTimeCongrats : PopupScreen {

  private const string RESPONSE_TIME_CONGRATS_TEXT_PART_1 = "You have attained the rank of ";
  private const string RESPONSE_TIME_CONGRATS_TEXT_PART_2 = "\nYour<color=#fbd820> Lightning bolt </color>has been upgraded!";
  private const string RESPONSE_TIME_SHARE_TEXT = "%RANK% is my new official name! What's yours? Check out on Word Wars!\n";
	private const string PREFIX_FOR_SCREESHOT = "ww_rt_";

	public static ResponseTimeCongrats instance;

  /// <summary>
  /// Both the callback and the box type are static, so they keep whatever was last assigned across
  /// instances. Back is where they are used.
  /// </summary>
  public delegate void ShowMysteryBoxRewardPopup(MysteryBox.Mbox mBoxType);
  public static MysteryBox.Mbox mBoxType;
  public static ShowMysteryBoxRewardPopup showMysteryBoxRewardPopup;

  [Space]
  [Header("PUBLIC GAMEOBJECT REFERENCES")]
  public TMP_Text subText;
  public TMP_Text playerName;
  public TMP_Text avgScore;
  public GameObject badgePanel;
  public Image playerImage;
  public TMPro.TMP_Text nameLetter;
  public WELRERENImage responseTimeBadge;
  public CanvasGroup rays;
  //Bolt place holders to show on congrats screen
  public List<GameObject> boltPlaceHolders;

  /// <summary>
  /// Reused for every string built here; its length is reset before each new string.
  /// </summary>
  private StringBuilder stringBuilder;
  private GameObject screen;
	private string screenshotFilename;
  private string shareInfo;
  private string message;

  public GameObject Screen
  {
    get
    {
      return screen;
    }
  }

  /// <summary>
  /// Awake runs once per instance, so the reveal animation plays only on the first activation and
  /// uses the rank current at that moment.
  /// </summary>
  private void Awake() {
    instance = this;
    stringBuilder = new StringBuilder();
    screen = gameObject;
    SetupForAnimation();
  }

  private void OnEnable()
  {
    SoundController.data.playQuestComplete();
  }

  /// <summary>
  /// Init fills the texts and share data before the base initialization runs.
  /// </summary>
  public override BaseScreen Initialize(params object[] parameters) {
    Init();
    return base.Initialize(parameters);
  }

  public void Init() {

    if(stringBuilder == null) {
      stringBuilder = new StringBuilder();
    }
    // Example: a rank string of "Speedy" gives the text "You have attained the rank of SPEEDY!".
    stringBuilder.Length = 0;
    stringBuilder.Append(RESPONSE_TIME_CONGRATS_TEXT_PART_1);
    stringBuilder.Append(ResponseTimeTraining.instance.GetPlayerLevelString().ToUpper());
    stringBuilder.Append("!");

    subText.text = stringBuilder.ToString();
    playerName.text = Util.getFirstName(Game.Name, true);
    badgePanel.GetComponent<QuestPanelProfileImage>().CheckAndShowSubscriptionIcon(UserWrapper.SyncId);
    avgScore.text = "Avg Score:" + Game.GetAverageWordScore().ToString();
    LoadImage.instance.LoadLocalImage(playerImage, nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name);
		CheckAndShowResponseTimeBadge();

		// Looks for the enum value equal to the current level. A level named Speedy gives the
		// filename ww_rt_speedy. If no value matches, the previous filename is kept.
		foreach (ResponseTimeTraining.PlayerLevel playerLevel in ResponseTimeTraining.instance.GetEnumAsArray()) {
			if (ResponseTimeTraining.instance.CurrentLevel == playerLevel) {
				stringBuilder.Length = 0;
				stringBuilder.Append(PREFIX_FOR_SCREESHOT);
				stringBuilder.Append(playerLevel.ToString().ToLower());

				screenshotFilename = stringBuilder.ToString();
				break;
			}
		}

    // The message uses the rank string unchanged. shareInfo joins the first name and the rank with
    // a colon, as in "FirstName:Rank".
    message = RESPONSE_TIME_SHARE_TEXT;
    message = message.Replace("%RANK%", ResponseTimeTraining.instance.GetPlayerLevelString());
    stringBuilder.Length = 0;
    stringBuilder.Append(Util.getFirstName(Game.Name, false));
    stringBuilder.Append(":");
    stringBuilder.Append(ResponseTimeTraining.instance.GetPlayerLevelString());
    shareInfo = stringBuilder.ToString();

    Track.TrackCounter("dialog", "", "", "rt_complete", "view", ResponseTimeTraining.instance.GetPlayerLevelString());
  }

  /// <summary>
  /// Shows the bolt placeholder for the level the badge check returns. The badge image is updated
  /// afterwards whether or not that check passes.
  /// </summary>
  private void CheckAndShowResponseTimeBadge() {
    ResponseTimeTraining.PlayerLevel level;
    if(ResponseTimeTraining.instance.CanShowResponseTimeBadge(Game.TotalResponseTimePoints, out level, UserWrapper.SyncId)) {
      // The index is the enum value minus one. With four placeholders, level value 2 selects index
      // 1 and hides the rest. Level value 4 hits the last index, which is hidden while the others
      // stay as they were. Level value 0 gives -1, which matches nothing, so every placeholder is
      // hidden.
      int placeHolderIndex = (int)level -1;
      if(placeHolderIndex == boltPlaceHolders.Count -1) {
        boltPlaceHolders[placeHolderIndex].SetActive(false);
      } else {
        for(int i=0; i<boltPlaceHolders.Count; i++) {
          if(i ==placeHolderIndex) {
            boltPlaceHolders[i].SetActive(true);
          } else {
            boltPlaceHolders[i].SetActive(false);
          }
        }
      }
    }
    ResponseTimeTraining.CheckAndShowResponseTimeBadge(UserWrapper.SyncId, Game.TotalResponseTimePoints, responseTimeBadge);
  }

  /// <summary>
  /// Acts only while the screen is active, so repeated taps after hiding do nothing.
  /// </summary>
  public void Back() {
    if(screen.activeSelf) {
      screen.SetActive(false);
      if(showMysteryBoxRewardPopup != null) {
        showMysteryBoxRewardPopup(mBoxType);
      }
      Track.TrackCounter("dialog", "", "", "rt_complete", "close", ResponseTimeTraining.instance.GetPlayerLevelString());
      CheckHide();
    }
  }

  /// <summary>
  /// Each share button first checks connectivity and shows the no-internet notice when offline.
  /// This one reads the CONSTANT_DYNAMIC_LINK preference, while the other share buttons read
  /// BINGO_DYNAMIC_LINK.
  /// </summary>
  public void WhatsappShare() {
    if(!UIController.instance.CheckForInternet(false)) {
      UIController.instance.ShowInPlayNotif("", "noInternet");
    } else {
      UIController.instance.ShareWithStaticImage("com.whatsapp", message, screenshotFilename, shareInfo, PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK"), 9, "quest");
      Track.TrackCounter("dialog", "", "", "rt_complete", "whatsapp");
    }
  }

  /// <summary>
  /// Passes an empty package id, unlike the app-specific share buttons.
  /// </summary>
  public void OtherShare() {
    if(!UIController.instance.CheckForInternet(false)) {
      UIController.instance.ShowInPlayNotif("", "noInternet");
    } else {
      UIController.instance.ShareWithStaticImage("", message, screenshotFilename, shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 9, "quest");
      Track.TrackCounter("dialog", "", "", "rt_complete", "other", ResponseTimeTraining.instance.GetPlayerLevelString());
    }
  }

  public void MessengerShare() {
    if(!UIController.instance.CheckForInternet(false)) {
      UIController.instance.ShowInPlayNotif("", "noInternet");
    } else {
      UIController.instance.ShareWithStaticImage("com.facebook.orca", message, screenshotFilename, shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 9, "quest");
      Track.TrackCounter("dialog", "", "", "rt_complete", "messenger", ResponseTimeTraining.instance.GetPlayerLevelString());
    }
  }

  public void FacebookShare() {
    if(!UIController.instance.CheckForInternet(false)) {
      UIController.instance.ShowInPlayNotif("", "noInternet");
    } else {
      UIController.instance.ShareWithStaticImage("com.facebook.katana", message, screenshotFilename, shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 9, "quest");
      Track.TrackCounter("dialog", "", "", "rt_complete", "fb", ResponseTimeTraining.instance.GetPlayerLevelString());
    }
  }

  public void TwitterShare() {
    if(!UIController.instance.CheckForInternet(false)) {
      UIController.instance.ShowInPlayNotif("", "noInternet");
    } else {
      UIController.instance.ShareWithStaticImage("com.twitter.android", message, screenshotFilename, shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 9, "quest");
      Track.TrackCounter("dialog", "", "", "rt_complete", "twitter", ResponseTimeTraining.instance.GetPlayerLevelString());
    }
  }

  /// <summary>
  /// Zero-duration tweens apply the hidden starting state instantly. The root and badge panel
  /// become transparent, the badge moves to x -210 at double scale and fades out, and the rays fade
  /// out.
  /// </summary>
  private void SetupForAnimation() {
    base.GetComponent<CanvasGroup>().DOFade(0, 0);
    badgePanel.GetComponent<CanvasGroup>().DOFade(0, 0);
    responseTimeBadge.GetComponent<RectTransform>().DOAnchorPosX(-210f, 0);
    responseTimeBadge.transform.DOScale(Vector3.one * 2f, 0f);
    responseTimeBadge.DOFade(0, 0);
    rays.DOFade(0, 0);

    PlayBadgeAnimation();
  }

  /// <summary>
  /// Target scale and position depend on the current level. Levels other than the three listed keep
  /// scale 0 at the origin.
  /// </summary>
  private void PlayBadgeAnimation() {
    float scaleX = 0;
    float scaleY = 0;
    float scaleZ= 0;
    float posX = 0;
    float posY = 0;
    if(ResponseTimeTraining.instance.CurrentLevel == ResponseTimeTraining.PlayerLevel.Speedy) {
      scaleZ = scaleY = scaleX = 0.8f;
      posX = -82;
      posY = -54;
    } else if(ResponseTimeTraining.instance.CurrentLevel == ResponseTimeTraining.PlayerLevel.Flashy) {
      scaleZ = scaleY = scaleX = 0.6f;
      posX = -55;
      posY = -30;
    } else if(ResponseTimeTraining.instance.CurrentLevel == ResponseTimeTraining.PlayerLevel.Supersonic) {
      scaleZ = scaleY = scaleX = 0.5f;
      posX = -42;
      posY = -14;
    }
    // Order: the root fades in over 0.25s, then the badge panel over 0.25s. After that, the three
    // badge clones, the panel pulse and the rays all start.
    GetComponent<CanvasGroup>().DOFade(1, 0.25f).OnComplete(() => {
      badgePanel.GetComponent<CanvasGroup>().DOFade(1, 0.25f).OnComplete(() => {
        for(int i=0; i<3; i++) {
          // Each clone tweens to the level's scale, opacity and position over a random 0.1 to 0.5
          // seconds; the variable named delay holds that duration.
          WELRERENImage responseTimeIcon = Instantiate(responseTimeBadge, responseTimeBadge.transform.parent);
          float delay = UnityEngine.Random.Range(0.1f, 0.5f);
          responseTimeIcon.transform.DOScale(new Vector3(scaleX, scaleY, scaleZ), delay);
          responseTimeIcon.GetComponent<UIShiny>().play = true;
          responseTimeIcon.DOFade(1, delay);
          responseTimeIcon.GetComponent<RectTransform>().DOAnchorPos(new Vector2(posX, posY), delay);
        }
        // After a 0.25s delay the panel grows to 1.25 in 0.15s, then to 1.5 in another 0.15s.
        badgePanel.transform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), 0.15f).OnComplete(() => {
          badgePanel.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.15f);
        }).SetDelay(0.25f);
        rays.DOFade(1, 0.5f).SetDelay(0.25f);
      });
    });
  }

}
