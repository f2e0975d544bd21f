/*
 * Plays two button animations. PlayButtonAnimation turns the play button into a tick and back,
 * while TriggerCrystalAnimation also slides a crystal in, then CrystalAnimationCallback flies a
 * copy of it to a HUD destination. Each sequence disables the button and sets animationInProgress
 * at the start, chains its steps through DOTween OnComplete callbacks, and clears both at the end;
 * the Reset methods put sizes, positions and the tick fill back to resting values.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
public class PlayButton : MonoBehaviour
{
    public static PlayButton instance;
    
    public Button playButton;
    public RectTransform fill;
    public RectTransform tick;
    public TMP_Text playText;
    public GameObject crystalEnabled;
    public GameObject crystalDisabled;
    private GameObject crystalObject;

    public bool animationInProgress;


    private void Awake() 
    {
        // The first PlayButton to wake keeps the static instance; later ones do not replace it.
        if(instance == null)
        instance = this;
    }

    public void PlayGenericButtonAnimation()
    {
        if(gameObject.activeSelf)
        PlayButtonAnimation();
    }
    private void PlayButtonAnimation()
    {
        playButton.interactable = false;
        animationInProgress = true;
        // Zero-length tweens set the starting state at once: opaque fill, hidden tick at half
        // scale.
        fill.GetComponent<Image>().DOFade(1,0);
        tick.GetComponent<Image>().DOFade(0,0);
        tick.DOScale(new Vector3(0.5f,0.5f,0.5f),0);
        fill.DOSizeDelta(new Vector2(128,fill.sizeDelta.y),0.25f);
        GameBoardBottomHUD.instance.TogglePlayButton();
        // Steps run in sequence: the text fades out in 0.15s, the tick fades in, grows and fills
        // in 0.25s, then the fill widens back to 302 in 0.25s, so the button is usable again after
        // about 0.65s.
        playText.DOFade(0,0.15f).OnComplete(()=>
        {
            GameBoardBottomHUD.instance.playButtonTextEnabled.text = "PLAY";
            tick.gameObject.SetActive(true);
            tick.GetComponent<Image>().DOFade(1,0.25f);
            tick.DOScale(new Vector3(0.7f,0.7f,1f),0.25f);
            tick.GetComponent<Image>().DOFillAmount(1f,0.25f).OnComplete(()=>
            {
                fill.GetComponent<Image>().DOFade(0,0.25f);
                tick.GetComponent<Image>().DOFade(0,0.25f);
                fill.DOSizeDelta(new Vector2(302,fill.sizeDelta.y),0.25f).OnComplete(()=>
                {
                    fill.GetComponent<Image>().DOFade(1,0);
                    playText.DOFade(0.19f,0).OnComplete(()=>
                    {
                        animationInProgress = false;
                        playButton.interactable = true;
                    });
                });
            });
        });
        
    }
    
   public  void ResetPlaybuttonAnimation()
    {
        playButton.interactable = true;
        // Empties the tick as well, so its fill runs from 0 again the next time DOFillAmount
        // animates it to 1.
        fill.sizeDelta = new Vector2(302,128f);
        tick.GetComponent<Image>().fillAmount = 0f;
    }

    public void ResetCrystalAnimation()
    {
        playButton.interactable = true;
        crystalEnabled.GetComponent<RectTransform>().anchoredPosition = new Vector2(92f, 0);
        crystalEnabled.GetComponent<RectTransform>().localScale = new Vector3(0.218f, 0.218f, 1f);
        if (crystalObject != null){
            Destroy(crystalObject);
        }
    }

    public void PlayCrystalAnimation()
    {
        if (!UIController.instance.CheckForInternet() || GameController.currentGame.IsMiniGame())
        {        
            return;
        }
        if(gameObject.activeSelf)
            TriggerCrystalAnimation();
    }

    public void TriggerCrystalAnimation()
    {
        crystalEnabled.GetComponent<RectTransform>().anchoredPosition = new Vector2(92f, 0);
        crystalEnabled.transform.localScale = new Vector3(0.218f, 0.218f, 0.218f);

        playButton.interactable = false;
        animationInProgress = true;
        
        crystalEnabled.SetActive(true);
        crystalEnabled.GetComponent<RectTransform>().DOAnchorPosX(92,0f);

        tick.GetComponent<Image>().DOFade(0, 0);
        // The tick starts 15 units low and rises to 0 while it fills, after the crystal has grown
        // to 0.6.
        tick.DOAnchorPosY(-15,0);
        fill.DOSizeDelta(new Vector2(128,fill.sizeDelta.y),0.25f);
        crystalEnabled.GetComponent<RectTransform>().DOAnchorPosX(0,0.25f);
        crystalDisabled.SetActive(false);
        playText.DOFade(0,0.25f).OnComplete(()=>
        {
            playText.margin = new Vector4(0,0,0,0);
            crystalEnabled.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.25f).OnComplete(()=>
            {
                GameBoardBottomHUD.instance.playButtonTextEnabled.text = "PLAY";
                tick.GetComponent<Image>().DOFade(1,0.25f);
                tick.DOAnchorPosY(0,0.25f);
                tick.GetComponent<Image>().DOFillAmount(1f,0.25f).OnComplete(() => 
                {
                    // Called before crystalEnabled is hidden, because Instantiate copies the
                    // active state and the flying copy must start visible; the original is then
                    // hidden and returned to x = 92 at scale 0.218.
                    CrystalAnimationCallback();                   

                    crystalEnabled.SetActive(false);
                    crystalEnabled.GetComponent<RectTransform>().anchoredPosition = new Vector2(92f, 0);
                    crystalEnabled.transform.localScale = new Vector3(0.218f, 0.218f, 1f);

                    tick.GetComponent<Image>().DOFade(0,0.25f);
                    fill.DOSizeDelta(new Vector2(308,fill.sizeDelta.y),0.25f).OnComplete(()=>
                    {
                        fill.GetComponent<Image>().DOFade(1,0);
                        playText.DOFade(0.19f,0);
                        animationInProgress = false;
                        playButton.interactable = true;
                    });
                });
            });
        });
    }

    public void CrystalAnimationCallback()
    {
        crystalObject = Instantiate(crystalEnabled, GameController.data.AnimationCanvas.transform);
        crystalObject.GetComponent<RectTransform>().localPosition = GameController.data.scoreUpdateAnimation.crystalStartposition.localPosition;
        crystalObject.GetComponent<RectTransform>().localScale = new Vector3(0.6f,0.6f,1f);
        Vector2 crystalAnimEndPosition =  GameController.data.scoreUpdateAnimation.crystalDestination.localPosition;
        // With a banner ad on the gameboard the destination is moved 100 units lower, e.g. a
        // destination y of 800 becomes 700.
        if (AdNetwork.CanShowBannerAdOnGameboard()) {
            crystalAnimEndPosition = new Vector2(crystalAnimEndPosition.x, crystalAnimEndPosition.y - 100);
        }

        // Arrival after 0.25s raises the top HUD event; the fade runs from 0.3s to 0.6s and the
        // shrink from 0.4s to 0.7s, so the copy is destroyed and the button usable about 0.7s
        // after this call.
        crystalObject.GetComponent<RectTransform>().DOLocalMove(crystalAnimEndPosition,0.25f).OnComplete(()=>
        {
            GameBoardTopHUD.RaiseOnCrystalAnimationComplete();
        });

        crystalObject.GetComponent<Image>().DOFade(0,0.3f).SetDelay(0.3f);
        crystalObject.GetComponent<RectTransform>().DOScale(Constants.VECTOR3_ZERO,0.3f).SetDelay(0.4f).OnComplete(()=>
        {
            
            playButton.GetComponent<Button>().interactable = true;
            Destroy(crystalObject);
            CheckAndShowRippleEffectForResponseTimeFtue();
        });
    }

    private void CheckAndShowRippleEffectForResponseTimeFtue()
    {
        // Shows the ripple when the training flag is set or when the response-time screen exists
        // and is active.
        if (ResponseTimeTraining.instance.ShowFtue || (ResponseTimeFtue.instance != null && ResponseTimeFtue.instance.Screen != null && ResponseTimeFtue.instance.Screen.activeSelf)) {
            ResponseTimeFtue.instance.ShowRippleEffect();
        }
    }
}
