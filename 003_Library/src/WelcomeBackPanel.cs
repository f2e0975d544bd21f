/*
 * Fills a toggleable panel for one player from either a ProfileData or a BroadcastGameInfo,
 * choosing the player id and board label by the runtime type. It then looks up that player's
 * profile for the first name and picture, and finally switches the toggle on; the object passed in
 * stays readable through DataObject.
 */
using UnityEngine;

using UnityEngine.UI;

using TMPro;



public class WelcomeBackPanel : TogglePanel {



    private const string CLASSIC_GAMEBOARD_TEXT = "Classic board";

    private const string MINI_GAMEBOARD_TEXT = "Mini board";



    [Space]

    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField] private Image playerImage;

    [SerializeField] private TMP_Text nameLetter;

    [SerializeField] private TMP_Text playerName;

    [SerializeField] private TMP_Text boardTypeText;

    [SerializeField] private object dataObject;

    public object DataObject {

        get {

            return this.dataObject;

        }

    }



    public void Init(object dataObject) {

        string playerId = string.Empty;



        this.dataObject = dataObject;



        // Any other type leaves playerId empty and boardTypeText unchanged.
        if (dataObject is ProfileData)

        {

            playerId = ((ProfileData)dataObject).RefId;

            boardTypeText.text = CLASSIC_GAMEBOARD_TEXT;

        }

        else if (dataObject is BroadcastGameInfo)

        {

            playerId = ((BroadcastGameInfo)dataObject).PlayerId;

            boardTypeText.text = MINI_GAMEBOARD_TEXT;

        }



        ProfileData profileData = ProfileManager.GetProfileData(playerId);

        // Name and image change only when a profile is found; otherwise the panel keeps its
        // earlier values.
        if (profileData != null) playerName.text = Util.getFirstName(profileData.Name);



        if (profileData != null) LoadImage.instance.LoadLocalImage(this.playerImage, this.nameLetter, playerId, profileData.FbId, profileData.Name);



        toggle.isOn = true;

    }

}
