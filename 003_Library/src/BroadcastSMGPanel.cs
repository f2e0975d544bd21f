/*
 * A selectable row in the start-more-games popup for one broadcast game. Init shows the game's
 * player name, played word with its score, and profile image. Tapping the checkbox flips the tick
 * and reports the row's sibling index to BroadcastStartMoreGamesPopup, which keeps the selected
 * indices and enables or disables its play button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BroadcastSMGPanel : MonoBehaviour
{
	
	
	 [ Space , Header ( "GAMEOBJECT REFERENCES" ) , SerializeField ] private Image playerImage ;
	 [ SerializeField ] private TMP_Text nameLetter ;
	 [ SerializeField ] private TMP_Text playerName ;
	 [ SerializeField ] private GameObject wordContainer ;
	 [ SerializeField ] private GameObject tick ;
    [ SerializeField ] private BroadcastGameInfo broadcastGameInfo;
    public BroadcastGameInfo BroadcastGameInfo => broadcastGameInfo;
    
    
    
    
    
    /// <summary>
    /// Keeps the passed info so the popup can read it back through BroadcastGameInfo when it joins
    /// the selected games.
    /// </summary>
    public void Init(BroadcastGameInfo broadcastGameInfo)
    {
        this.broadcastGameInfo = broadcastGameInfo;
        playerName.text = broadcastGameInfo.Name;
        PopulateWordInfo(broadcastGameInfo.WordPlayed, broadcastGameInfo.WordScore.ToString());
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, broadcastGameInfo.PlayerId, broadcastGameInfo.FbId, broadcastGameInfo.Name, "", null, true, 0, null, broadcastGameInfo.ProfilePicId, true);
    }

    
    void PopulateWordInfo(string wordPlayed, string wordScore)
	{
		wordContainer.GetComponent<LetterTileDisplay>().Init(wordPlayed, wordScore, false);
	}
 
 
 
 
 
  public void CheckBoxClicked()
        {
            SoundController.data.playTap();
	        HandleCheckBoxClicked();
			BroadcastStartMoreGamesPopup.instance.SetPlayGameButtonState();
        }
        
        
        void HandleCheckBoxClicked()
		{
			// The sibling index is the selection key and matches the child index
			// JoinBroadcastGames reads, because the popup appends each row as last sibling. The
			// tick's active state alone decides whether this tap adds or removes.
			var broadcastGameIndex = transform.GetSiblingIndex();
			if (tick.activeSelf)
			{
				tick.SetActive(false);
				BroadcastStartMoreGamesPopup.instance.AddOrRemoveSelectedIndex(broadcastGameIndex, false);
			}
			else
			{
				tick.SetActive(true);
				BroadcastStartMoreGamesPopup.instance.AddOrRemoveSelectedIndex(broadcastGameIndex, true);
			}
		}
 
}
