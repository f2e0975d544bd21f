/*
 * Shows a two-player match header: names, avatars, scores, an opponent-online marker and a
 * highlight showing which side is active. init fills names and avatars from the game passed in.
 * updateScore, OnEnable and PlayHeaderAnimation read GameController.currentGame.LastPlayedBy to
 * choose a side. headerSetToCurrent is shared by OnEnable and PlayHeaderAnimation so an animation
 * runs only when the highlight actually changes side. The animation tweens carry string ids, and
 * OnDisable kills them by those ids.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Collections;

public class GameBoardHUD : MonoBehaviour {

	[Space]
	[Header("PUBLIC GAMEOBJECT REFERENCES")]
	public TMP_Text p1NameText;
	public TMP_Text p1NameLetter;
	public TMP_Text p1Score;
	public Image p1Image, p2Image;
	
	public TMP_Text p2NameText;
	public TMP_Text p2NameLetter;
	public TMP_Text p2Score;
	public GameObject p1ImageBlock, p2ImageBlock;
	/// <summary>
	/// In SetHeaderToCurrent the highlighted side gets HighlitedTextColor on its name and score,
	/// HighlitedBlockColor on its panel and ringColor on child 1 of its image block. The other side
	/// gets HighlitedBlockColor on its text and ring and defaultBlockColor on its panel.
	/// </summary>
	public Color defaultBlockColor, HighlitedBlockColor, HighlitedTextColor, ringColor;

	public GameObject opponentOnlineImage;

	/// <summary>
	/// Both dictionaries are read with the keys "fid" and "sc"; the Dictionary indexer throws
	/// KeyNotFoundException if either key is absent.
	/// </summary>
	private Dictionary<string, string> userInfo, oppInfo;

	/// <summary>
	/// True means the p1 side is highlighted, and false means the p2 side is.
	/// </summary>
	private bool headerSetToCurrent = true;

	// TEMP VARIABLE
	string userRefId = string.Empty, userFbId = string.Empty, userName = string.Empty, userScore = string.Empty; 
	string oppRefId = string.Empty, oppFbId = string.Empty, oppName = string.Empty, oppScore = string.Empty; 

	/// <summary>
	/// Must run before the header shows real names, because nothing else sets the name texts except
	/// updateName for p1.
	/// </summary>
	public void init(MultiPlayerGame currentGame){
		userInfo = currentGame.GetSelfInfo();
		oppInfo = currentGame.GetOpponentInfo ();
		
		userRefId = User.RefId;
		userName = Game.Name;
		userFbId = userInfo["fid"];
        userScore = userInfo["sc"];

		oppRefId = currentGame.GetOpponentRefId();
		oppName = currentGame.GetOpponentName();
		oppFbId = oppInfo["fid"];
        oppScore = oppInfo["sc"];

		// Passes each player's ref id, fid value and name along with the image and letter text to
		// be filled.
		LoadImage.instance.LoadLocalImage(p1Image, p1NameLetter, userRefId, userFbId, userName);
		LoadImage.instance.LoadLocalImage(p2Image, p2NameLetter, oppRefId, oppFbId, oppName);

		p1NameText.text = Util.getFirstName(userName, true);
		p2NameText.text = Util.getFirstName(oppName, true);
	}

	/// <summary>
	/// The score of the side LastPlayedBy matches is read back from its text before the texts are
	/// overwritten, so it can serve as the animation's start value. If that text is not an integer,
	/// TryParse leaves 0 and the count starts from 0.
	/// </summary>
	public void updateScore(int playerScore, int oppScore, bool showAnim = false){		
		int oldScoreInt = 0;
		if(GameController.currentGame.LastPlayedBy == User.RefId)
			int.TryParse(p1Score.text, out oldScoreInt);
		else
			int.TryParse(p2Score.text, out oldScoreInt);

		// Both texts get their final values first. When showAnim is true, the coroutine runs
		// synchronously up to its first yield and rewrites the animated text to the old score in
		// the same frame.
		p1Score.text = playerScore + "";
		p2Score.text = oppScore + "";
		if(showAnim){
			if(GameController.currentGame.LastPlayedBy == User.RefId){
				StartCoroutine (PlayScoreAnim(p1Score, oldScoreInt, playerScore));
			}else{
				StartCoroutine (PlayScoreAnim(p2Score, oldScoreInt, oppScore));
			}		
		}
	}

	/// <summary>
	/// Counts the text from oldScore to maxScore over 0.5 seconds. The int cast truncates, so old
	/// 10, max 20 at counter 0.25 gives ratio 0.5 and shows 15. The loop exits before the ratio
	/// reaches 1, so the last line sets the exact final value.
	/// </summary>
	IEnumerator PlayScoreAnim(TMP_Text textObj, int oldScore, int maxScore){
		// animate ui text
		float duration = 0.5f;
		float counter = 0;
		float completionRatio = 0;
		while(counter < duration){	
			completionRatio = counter / duration;
			textObj.text = ((int)Mathf.Lerp(oldScore, maxScore, completionRatio)) + "";
			yield return null;
			counter += Time.deltaTime;
		}
		textObj.text = maxScore + "";
	}

	/// <summary>
	/// Writes the full name as given, unlike init, which shows the result of Util.getFirstName.
	/// </summary>
	public void updateName(string name){
		userName = name;
		p1NameText.text = userName;
	}

	private void OnEnable()
	{
		// If the local user played last, the opponent side is highlighted; otherwise the local
		// side is. The highlight is set without animation and the flag is synced to match.
		if(GameController.currentGame.LastPlayedBy == User.RefId){
			headerSetToCurrent = false;
			SetHeaderToOpponent();
		}
		else{
			headerSetToCurrent = true;
			SetHeaderToCurrent();
		}
	}

	/// <summary>
	/// The ids c1 to c19 and p1 to p19 are exactly the ids set in PlayHeaderAnimation. The untagged
	/// zero-duration tweens in SetHeaderToCurrent and SetHeaderToOpponent are not covered by these
	/// kills.
	/// </summary>
	void OnDisable(){
		DOTween.Kill("c1");
		DOTween.Kill("p1");
		DOTween.Kill("c2");
		DOTween.Kill("p2");
		DOTween.Kill("c3");
		DOTween.Kill("p3");
		DOTween.Kill("c4");
		DOTween.Kill("p4");
		DOTween.Kill("c5");
		DOTween.Kill("p5");
		DOTween.Kill("c6");
		DOTween.Kill("p6");
		DOTween.Kill("c7");
		DOTween.Kill("p7");
		DOTween.Kill("c8");
		DOTween.Kill("p8");
		DOTween.Kill("c9");
		DOTween.Kill("p9");
		DOTween.Kill("c10");
		DOTween.Kill("p10");
		DOTween.Kill("c11");
		DOTween.Kill("p11");
		DOTween.Kill("c12");
		DOTween.Kill("p12");
		DOTween.Kill("c13");
		DOTween.Kill("p13");
		DOTween.Kill("c14");
		DOTween.Kill("p14");
		DOTween.Kill("c15");
		DOTween.Kill("p15");
		DOTween.Kill("c16");
		DOTween.Kill("p16");
		DOTween.Kill("c17");
		DOTween.Kill("p17");
		DOTween.Kill("c18");
		DOTween.Kill("p18");
		DOTween.Kill("c19");
		DOTween.Kill("p19");
	}

	/// <summary>
	/// Returns early when the header is already on the requested side. Otherwise it flips
	/// headerSetToCurrent and moves the highlight to the other side over 0.5 seconds.
	/// </summary>
	public void PlayHeaderAnimation(bool switchToCurrentHeader){
		if(switchToCurrentHeader){
			if(headerSetToCurrent) return;
			
			headerSetToCurrent = true;
		}
		else{
			if(!headerSetToCurrent) return;
			
			headerSetToCurrent = false;
		}

		// Resets both panels to full alpha and full scale, so a run that follows an interrupted
		// one starts from the same state.
		p2ImageBlock.transform.parent.GetComponent<CanvasGroup>().alpha = 1;
		p1ImageBlock.transform.parent.GetComponent<CanvasGroup>().alpha = 1;
		p1ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(Vector3.one,.0f);
		p2ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(Vector3.one, .0f);

		// Moves the highlight from p1 to p2. p1 is snapped to highlighted colours, then dims and
		// shrinks to 0.9 scale and 0.75 alpha over 0.25 seconds. On completion p2 takes the
		// highlight colours while p1 returns to full size.
		if(!headerSetToCurrent){
			p1ImageBlock.transform.parent.GetComponent<Image>().DOColor(HighlitedBlockColor,0).SetId("c1"); 
			p1NameText.DOColor(HighlitedTextColor,0).SetId("c2");
			p1Score.DOColor(HighlitedTextColor,0).SetId("c3");
			p1ImageBlock.transform.parent.GetComponent<CanvasGroup>().DOFade(0.75f,0.25f).SetId("c4");

			p1NameText.DOColor(HighlitedBlockColor,0.25f).SetId("c5");
			p1Score.DOColor(HighlitedBlockColor,0.25f).SetId("c6");
			p1ImageBlock.transform.parent.GetComponent<Image>().DOColor(defaultBlockColor,0.25f).SetId("c7");
			p1ImageBlock.transform.GetChild(1).GetComponent<Image>().DOColor(HighlitedBlockColor,0.25f).SetId("c8");
			// SetId after OnComplete tags the same scale tween, so killing c15 also drops this
			// callback.
			p1ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(new Vector3(.9f,.9f,.9f),.25f).OnComplete(()=>{
				p2NameText.DOColor(HighlitedTextColor,.25f).SetId("c9");
				p2Score.DOColor(HighlitedTextColor,.25f).SetId("c10");				
				p2ImageBlock.transform.parent.GetComponent<Image>().DOColor(HighlitedBlockColor,.25f).SetId("c11");
				p2ImageBlock.transform.GetChild(1).GetComponent<Image>().DOColor(ringColor,.25f).SetId("c12");
				p1ImageBlock.transform.parent.GetComponent<CanvasGroup>().DOFade(1,.25f).SetId("c13");
				p1ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(Vector3.one,.25f).SetId("c14");	
			}).SetId("c15");

			// The p2 panel pulses in parallel with p1, down to 0.9 and 0.75 alpha and back. Its
			// final scale tween ends at 0.5 seconds and then calls ChangeCheckpointValueForFTUE.
			p2ImageBlock.transform.parent.GetComponent<CanvasGroup>().DOFade(0.75f,0.25f).SetId("c16");
			p2ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(new Vector3(.9f,.9f,.9f),.25f).OnComplete(()=>{
				p2ImageBlock.transform.parent.GetComponent<CanvasGroup>().DOFade(1,.25f).SetId("c17");
				p2ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(Vector3.one,.25f).OnComplete(GameController.data.ChangeCheckpointValueForFTUE).SetId("c18");	
			}).SetId("c19");
		}
		else{
			p2ImageBlock.transform.parent.GetComponent<Image>().DOColor(HighlitedBlockColor,0).SetId("p1"); 
			p2NameText.DOColor(HighlitedTextColor,0).SetId("p2");
			p2Score.DOColor(HighlitedTextColor,0).SetId("p3");
			p2ImageBlock.transform.parent.GetComponent<CanvasGroup>().DOFade(0.75f,0.25f).SetId("p4");

			p2NameText.DOColor(HighlitedBlockColor,0.25f).SetId("p5");
			p2Score.DOColor(HighlitedBlockColor,0.25f).SetId("p6");
			p2ImageBlock.transform.parent.GetComponent<Image>().DOColor(defaultBlockColor,0.25f).SetId("p7");
			p2ImageBlock.transform.GetChild(1).GetComponent<Image>().DOColor(HighlitedBlockColor,0.25f).SetId("p8");
			p2ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(new Vector3(.9f,.9f,.9f),.25f).OnComplete(()=>{
				p1NameText.DOColor(HighlitedTextColor,.25f).SetId("p9");
				p1Score.DOColor(HighlitedTextColor,.25f).SetId("p10");				
				p1ImageBlock.transform.parent.GetComponent<Image>().DOColor(HighlitedBlockColor,.25f).SetId("p11");
				p1ImageBlock.transform.GetChild(1).GetComponent<Image>().DOColor(ringColor,.25f).SetId("p12");
				p2ImageBlock.transform.parent.GetComponent<CanvasGroup>().DOFade(1,.25f).SetId("p13");
				p2ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(Vector3.one,.25f).SetId("p14");	
			}).SetId("p15");

			p1ImageBlock.transform.parent.GetComponent<CanvasGroup>().DOFade(0.75f,0.25f).SetId("p16");
			p1ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(new Vector3(.9f,.9f,.9f),.25f).OnComplete(()=>{
				p1ImageBlock.transform.parent.GetComponent<CanvasGroup>().DOFade(1,.25f).SetId("p17");
				p1ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(Vector3.one,.25f).OnComplete(GameController.data.ChangeCheckpointValueForFTUE).SetId("p18");	
			}).SetId("p19");
		}


	}

	/// <summary>
	/// Zero-duration tweens apply the colours at once; it highlights p1 and dims p2.
	/// </summary>
	private void SetHeaderToCurrent(){
		p1ImageBlock.transform.parent.GetComponent<CanvasGroup>().alpha = 1;
		p1ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(Vector3.one,.0f);
		p2ImageBlock.transform.parent.GetComponent<CanvasGroup>().alpha = 1;
		p2ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(Vector3.one,.0f);

		p1NameText.DOColor(HighlitedTextColor,0);
		p1Score.DOColor(HighlitedTextColor,0);
		p1ImageBlock.transform.parent.GetComponent<Image>().DOColor(HighlitedBlockColor,0);
		p1ImageBlock.transform.GetChild(1).GetComponent<Image>().DOColor(ringColor,0); 

		p2NameText.DOColor(HighlitedBlockColor,0f); 
		p2Score.DOColor(HighlitedBlockColor,0f);
		p2ImageBlock.transform.parent.GetComponent<Image>().DOColor(defaultBlockColor,0f);
		p2ImageBlock.transform.GetChild(1).GetComponent<Image>().DOColor(HighlitedBlockColor,0f);
	}

	/// <summary>
	/// Same resets as SetHeaderToCurrent, with the highlighted and dimmed colours given to the
	/// opposite sides.
	/// </summary>
	private void SetHeaderToOpponent(){
		p1ImageBlock.transform.parent.GetComponent<CanvasGroup>().alpha = 1;
		p1ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(Vector3.one,.0f);
		p2ImageBlock.transform.parent.GetComponent<CanvasGroup>().alpha = 1;
		p2ImageBlock.transform.parent.GetComponent<RectTransform>().transform.DOScale(Vector3.one,.0f);
		
		p1NameText.DOColor(HighlitedBlockColor,0); 
		p1Score.DOColor(HighlitedBlockColor,0);
		p1ImageBlock.transform.parent.GetComponent<Image>().DOColor(defaultBlockColor,0);
		p1ImageBlock.transform.GetChild(1).GetComponent<Image>().DOColor(HighlitedBlockColor,0);

		p2NameText.DOColor(HighlitedTextColor,0);
		p2Score.DOColor(HighlitedTextColor,0);
		p2ImageBlock.transform.parent.GetComponent<Image>().DOColor(HighlitedBlockColor,0);
		p2ImageBlock.transform.GetChild(1).GetComponent<Image>().DOColor(ringColor,0);
	}

	public void UpdateOpponentOnlineStatus(bool showOnline){
		if(showOnline){
			opponentOnlineImage.SetActive(true);
		}else{
			opponentOnlineImage.SetActive(false);
		}
	}
}
