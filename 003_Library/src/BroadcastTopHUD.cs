/*
 * Top bar of the broadcast screen: Awake registers the static instance, and Init loads the local
 * player's picture or name letter. The close button goes through GameController's back handling,
 * and Hide deactivates the bar.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BroadcastTopHUD : MonoBehaviour
{
    private const string LAST_WORD_PLAYED_TEXT = "Play a strong word to find a fitting challenger!";
	
	 public static BroadcastTopHUD instance;

    [Space, Header("PUBLIC GAMEOBJECT REFERENCES")]
    public Image playerImage;
    public TMP_Text nameLetter;
    public TMP_Text lastWordPlayedText;
    public GameObject ripples;
  
	
    StringBuilder stringBuilder;


    void Awake()
    {
	    instance = this;
        stringBuilder = new StringBuilder();
    }



    public void Init()
    {
        // Passes 0 for the profile picture id, where BroadcastSMGPanel passes the game's
        // ProfilePicId.
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name,
	        "", null, true, 0, null,0,true);
    }


  
    public void CloseButtonClicked()
    {
		GameController.data.BackButtonClicked(true);
    }

    public void Hide()
    {
	    gameObject.SetActive(false);
    }
}
