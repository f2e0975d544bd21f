using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameBoardConfirmationDialog : MonoBehaviour
{
	[Space]
	[Header("PUBLIC GAMEOBJECT REFERENCES")]
	public TMP_Text confirmationDialogText;

	[Space]
	[Header("FOR ANIMATION")]
	public GameObject panel;

	public Image blackOverlay;
		 	
	public void Init (string confirmationId)
	{   
		switch (confirmationId)
        {   
			case "ApplyTurn":
				confirmationDialogText.text = GameController.data.PreApplyInfo;
				break;
			case "SkipTurn":
				confirmationDialogText.text = "Would you like to pass your turn?";
				break;
            case "Resign":
                confirmationDialogText.text = "Would you like to resign the game?";
				            // Only the resign prompt logs a view.
				            Track.TrackCounter("dialog", GameController.currentGame.GameId, "", "resign", "view", "", "", "", "");
				break;
		}
		gameObject.SetActive(true);
		PlaySlideUpAnimation();
	}	        

    public void CancelButtonClicked()
    {
		SoundController.data.playTap();
		PlaySideDownAnimation();
		GameController.data.CancelButtonClicked();
	}	

	public void YesButtonClicked()
    {
		SoundController.data.playTap();
		GameController.data.ConfirmDialog();
		PlaySideDownAnimation(true);
	}
    
	private void PlaySlideUpAnimation()
	{
		AnimationManager.Style.AnimateSlideupPanel(650f, panel, blackOverlay);
	}

	private void PlaySideDownAnimation(bool showAd = false)
	{
		// OnComplete and OnKill both deactivate the dialog and may show the ad. Only the kill path
		// re-enables user input.
		AnimationManager.Style.CloseSlideupPanel(panel, blackOverlay).OnComplete(() => {
			if(showAd) { GameController.data.ShowInterstitialAfterAnim(); }
			gameObject.SetActive(false);
		}).OnKill(()=>
		{
			Util.EnableUserInputs(true);
			if(showAd) { GameController.data.ShowInterstitialAfterAnim(); }
			gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Disabling destroys the dialog, so one that has closed cannot be reopened and each Init needs
	/// a fresh instance.
	/// </summary>
	private void OnDisable()
	{	
		Destroy(gameObject);
	}
}
