/*
 * Help popup listing each response-time level with its gem penalty and target points, next to the
 * player's profile and badge. Awake caches the level enum, and Start fills the text rows once from
 * it. OnEnable refreshes the profile and badge each time the popup opens.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;
using WellaLor;

public class ResponseTimeHelpScreen : PopupScreen {

	public static ResponseTimeHelpScreen instance;

	[Space]
  [Header("PUBLIC GAMEOBJECT REFRENCES")]
  //Profile image
  public Image playerImage;
  public TMPro.TMP_Text nameLetter;
	public TMP_Text playerName;
  public TMP_Text avgScore;
  //Routing texts
  public TMP_Text[] loseGemTitles;
  public TMP_Text[] penalty;
  public TMP_Text[] targets;
  public TMP_Text[] levelNames;
  public Image responseTimeBadge;

  private int enumLength = 0;
  private StringBuilder stringBuilder;
  private System.Array enumArray;
  private GameObject screen;

	public GameObject Screen {
		get {
			return screen;
		}
	}

	private void Awake() {
    stringBuilder = new StringBuilder();
    enumArray = ResponseTimeTraining.instance.GetEnumAsArray();
    enumLength = enumArray.Length;
    instance = this;
    screen = gameObject;
  }

	private void OnEnable() {// Set profile image
    LoadImage.instance.LoadLocalImage(playerImage, nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name);
    playerName.text = Util.getFirstName(Game.Name, true);
    avgScore.text = "Avg Score: " + Game.GetAverageWordScore().ToString();
    CheckAndShowResponseTimeBadge();
  }

  private void Start() {
    // The title and penalty arrays need enumLength entries. Level names and targets are filled
    // only for the first enumLength-2 rows.
    for(int i=0; i< enumLength; i++) {
      loseGemTitles[i].text = GetLevelString(i) + ":";
      Debug.Log("Title is:" + loseGemTitles[i].text);
      penalty[i].text = GetPenaltyString(i);
      if(i<enumLength-2) {
        levelNames[i].text = GetLevelString(i).ToString();
        targets[i].text = GetTargetString(i);
      }
    }
  }

  /// <summary>
  /// Maps a row to the enum. With five values, rows 0 to 2 show values 1 to 3 (value 0 is skipped),
  /// row 3 shows "Time out" and row 4 shows value 4. It returns the shared builder, so callers must
  /// read it before the next build.
  /// </summary>
  private StringBuilder GetLevelString(int index) {
    stringBuilder.Length = 0;
    if(index == (enumLength-2)) {
      stringBuilder.Append("Time out");
    } else {
      if(index != (enumLength - 1)) {
        index++;//For skipping unranked level text of enum
      }
      stringBuilder.Append(enumArray.GetValue(index).ToString());
    }
    return stringBuilder;
  }

  /// <summary>
  /// The time-out row uses the forfeit penalty. Example: a penalty of 2 gives "-2 gems
  /// &lt;sprite=0&gt;&lt;sprite=0&gt;", and 0 gives no sprites.
  /// </summary>
  private string GetPenaltyString(int index) {
    int penalty = 0;
    if(index == (enumLength -2)) {
      penalty = Runtime.RespTimePenaltyForfeitGame;
    } else {
      penalty = ResponseTimeTraining.instance.GetPenalty(index);
    }
    stringBuilder.Length = 0;
    stringBuilder.Append("-");
    stringBuilder.Append(penalty.ToString());
    stringBuilder.Append(" ");
    stringBuilder.Append("gems");
    stringBuilder.Append(" ");
    for(int i=0; i< penalty; i++) {
      stringBuilder.Append("<sprite=0>");
    }
    return stringBuilder.ToString();
  }

  private string GetTargetString(int index) {
    stringBuilder.Length = 0;
    stringBuilder.Append("<sprite=0>");
    stringBuilder.Append(" ");
    stringBuilder.Append(ResponseTimeTraining.instance.GetLevelTargetPoints(index).ToString());
    return stringBuilder.ToString();
  }

	public override void DoBeforeHide () {
		SoundController.data.playTap();
	}

	public void Back() {
    CheckHide();
  }

  private void CheckAndShowResponseTimeBadge() {
    ResponseTimeTraining.CheckAndShowResponseTimeBadge(UserWrapper.SyncId, Game.TotalResponseTimePoints, responseTimeBadge, true);
  }
}
