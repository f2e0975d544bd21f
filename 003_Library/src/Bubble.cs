using System;
using System.Collections;
using System.Collections.Generic;
using WellaLor;
#if !NO_UNITY
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using WELREREN;
#endif
public class Bubble : PopupScreen
{
    [SerializeField]
    GameObject bubble;
    [SerializeField]
    WELRERENImage bubbleBase;
    [SerializeField]
    WELRERENImage bubbleOverlay;
    [SerializeField]
    WELRERENImage giftBox;
    [SerializeField]
    ParticleSystem particles;
    [SerializeField]
    Rigidbody2D rb;
    [SerializeField]
    GameObject walls;
    [SerializeField]
    WELRERENImage popBase;
    [SerializeField]
    GameObject bubbleRing;
    public static int index = -1;
    static bool higherReward=false;
    public static System.Action ShowBubbles;

    [Space]
    [Header("COIN BUBLE REFRENCES")]
    [SerializeField]
    Sprite coinBubbleBase;
    [SerializeField]
    Sprite coinBubbleOverlay;
    [SerializeField]
    Sprite coinBubbleGift;
    [SerializeField]
    Color coinColor;

    [Space]
    [Header("W2E BUBLE REFRENCES")]
    [SerializeField]
    Sprite w2eBubbleBase;
    [SerializeField]
    Sprite w2eBubbleOverlay;
    [SerializeField]
    Sprite w2eBubbleGift;
    [SerializeField]
    Color w2eColor;

    [Space]
    [Header("XPROMO BUBLE REFRENCES")]
    [SerializeField]
    Sprite xpromoBubbleBase;
    [SerializeField]
    Sprite xpromoBubbleOverlay;
    [SerializeField]
    Sprite xpromoBubbleGift;
    [SerializeField]
    Color xpromoColor;

    [Space]
    [Header("IAP BUBBLE REFERENCES")]
    [SerializeField]
    Sprite iapBubbleBase;
    [SerializeField]
    Sprite iapBubbleOverlay;
    [SerializeField]
    Sprite iapBubbleGift;
    [SerializeField]
    Color iapColor;

    [Space]
    [Header("WALL REFRENCES")]
    [SerializeField]
    EdgeCollider2D TopWall;
    [SerializeField]
    EdgeCollider2D BottomWall;
    [SerializeField]
    EdgeCollider2D LeftWall;
    [SerializeField]
    EdgeCollider2D RightWall;
    static int powerUpValue=-1;

    public static void RaiseOnShowBubbles()
    {
        ShowBubbles?.Invoke();
    }
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (index == -1)
        {
            CheckHide();
        }
        else
        {
            CheckWhichBubbleToShow();
            SetBubbleSpeedAndPosition();
            InitializePoints();
            SqueezeBubbleOnCollision.canCollide = true;
            GameEvents.OnHideBubblePopup += HidePopup;
        }
        return base.Initialize(parameters);
    }
    void InitializePoints()
    {
        Vector2[] topBottomPoints = new Vector2[] { new Vector2(-Screen.width / 2, 0), new Vector2(Screen.width / 2, 0) };
        TopWall.points = topBottomPoints;
        BottomWall.points = topBottomPoints;
        Vector2[] leftRightPoints = new Vector2[] { new Vector2(0, -Screen.height / 2), new Vector2(0, Screen.height / 2) };
        LeftWall.points = leftRightPoints;
        RightWall.points = leftRightPoints;
    }
    void CheckWhichBubbleToShow()
    {
        ParticleSystem.MainModule psMain = particles.main;
        switch (index)
        {
            case 0:
                bubbleBase.sprite = coinBubbleBase;
                bubbleOverlay.sprite = coinBubbleOverlay;
                giftBox.sprite = coinBubbleGift;
                psMain.startColor = coinColor;
                popBase.themedColor = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._5);
                popBase.OnThemedSetup();
                
                if(higherReward && (Experiments.BubblePop == 3 
                    || Experiments.BubblePop == 4))
                {
                    bubbleRing.SetActive(true);
                }

                Track.TrackCounter("dialog", "", "", "bubble", "view", "bubble_reward", "", "", "");
                break;
            case 1:
                if (Experiments.BubblePop == 3 
                    || Experiments.BubblePop == 4)
                {
                    if(higherReward)
                    {
                        bubbleRing.SetActive(true);
                    }

                    if (Game.DauDays - LocalSessionDataManager.RewardedVideoLastSeenAt < 3)
                    {
                        bubbleBase.sprite = w2eBubbleBase;
                        bubbleOverlay.sprite = w2eBubbleOverlay;
                        giftBox.sprite = w2eBubbleGift;
                        psMain.startColor = w2eColor;
                        popBase.themedColor = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._14);
                        if ((LocalSessionDataManager.LastPowerUpUsed == 3)
                            && (!LeaderboardDataManager.IsLeaderBoardActive() || !LeaderboardDataManager.IsLeaderboardUnlocked()))
                        {
                            powerUpValue = -1;
                        }
                        else
                        {
                            powerUpValue = LocalSessionDataManager.LastPowerUpUsed;
                        }
                    }
                    else
                    {
                        bubbleBase.sprite = xpromoBubbleBase;
                        bubbleOverlay.sprite = xpromoBubbleOverlay;
                        psMain.startColor = xpromoColor;
                        popBase.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._14);
                        giftBox.transform.localScale = Vector3.one * 0.8f;
                        if ((LocalSessionDataManager.LastPowerUpUsed == 3)
                            && (!LeaderboardDataManager.IsLeaderBoardActive() || !LeaderboardDataManager.IsLeaderboardUnlocked()))
                        {
                            powerUpValue = -1;
                        }
                        else
                        {
                            powerUpValue = LocalSessionDataManager.LastPowerUpUsed;
                        }
                        giftBox.sprite = PowerupUIManager.LoadPowerupSprite(BubblePopDataManager.GetRewardPowerupOnLastUsed(powerUpValue));
                    }
                }
                else
                {
                    bubbleBase.sprite = w2eBubbleBase;
                    bubbleOverlay.sprite = w2eBubbleOverlay;
                    giftBox.sprite = w2eBubbleGift;
                    psMain.startColor = w2eColor;
                    popBase.themedColor = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._14);
                }
                popBase.OnThemedSetup();
                Track.TrackCounter("dialog", "", "", "bubble", "view", "bubble_w2e", "", "", "");
                break;
            case 2:
                bubbleBase.sprite = xpromoBubbleBase;
                bubbleOverlay.sprite = xpromoBubbleOverlay;
                giftBox.sprite = xpromoBubbleGift;
                psMain.startColor = xpromoColor;
                popBase.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._14);
                popBase.OnThemedSetup();
                Track.TrackCounter("dialog", "", "", "bubble", "view", "bubble_xpromo", "", "", "");
                if (higherReward)
                {
                    bubbleRing.SetActive(true);
                }
                BubblePopDataManager.gameCreative = null;
                BubblePopDataManager.gameIcon = null;
                StartCoroutine(DownloadIconForGame(BubblePopDataManager.gameIconName));
                StartCoroutine(DownloadCreativeForGame(BubblePopDataManager.gameCreativeName));
                break;
            case 3:
                bubbleBase.sprite = iapBubbleBase;
                bubbleOverlay.sprite = iapBubbleOverlay;
                giftBox.sprite = iapBubbleGift;
                psMain.startColor = iapColor;
                popBase.themedColor = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._22);
                popBase.OnThemedSetup();
                Track.TrackCounter("dialog", "", "", "bubble", "view", "bubble_iap", "", "", "");
                break;
        }
    }
    void SetBubbleSpeedAndPosition()
    {
        int bubbleActiveDuration = BubblePopDataManager.PspnBubblePopDuration[index];
        walls.SetActive(false);

        RectTransform bubbleTransform = (RectTransform)bubble.transform;
        float xLimit = Screen.width / 2f;
        float spawnThreshold = 0f;
        float xPos = UnityEngine.Random.Range(-xLimit, xLimit);
        bubbleTransform.localPosition = new Vector3(xPos, bubbleTransform.localPosition.y, 0);
        
        float xSpeed = UnityEngine.Random.Range(1.5f, 3f);
        float ySpeed = UnityEngine.Random.Range(2.5f, 4f);
        if(xPos > spawnThreshold)
        {
            xSpeed = UnityEngine.Random.Range(-1.5f, -3f);
        }
        rb.velocity = new Vector2(xSpeed, ySpeed);
        StartCoroutine(PlayBubbleAnimation(bubbleActiveDuration));
        
        BubblePopDataManager.UpdateDataAfterBubbleView(index);
        if (Experiments.BubblePop == 3 
            || Experiments.BubblePop == 4)
        {
            BubblePopDataManager.SetBubbleCooldown(index);
        }
    }
    IEnumerator PlayBubbleAnimation(float duration)
    {
        yield return new WaitForSeconds(1.5f);
        walls.SetActive(true);
        float shakeAfterTime = (float)Math.Floor(3 * duration / 4.0);
        yield return new WaitForSeconds(shakeAfterTime - 1.5f); //Wait for remaining 3/4th 
        rb.velocity = Vector2.zero;
        SqueezeBubbleOnCollision.canCollide = false;
        StartCoroutine(ShowShakeEffect(duration - shakeAfterTime)); //Show shake for remaining 1/4th
        yield return new WaitForSeconds(duration - shakeAfterTime);

        bubble.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        if (bubble.gameObject.activeSelf)
        {
            StartCoroutine(ShowPopEffect(false));
        }
    }
    IEnumerator ShowShakeEffect(float totalShakeDuration)
    {
        rb.velocity = Vector2.zero;
        if (bubble.activeSelf 
            && ((Experiments.BubblePop == 1 
            || Experiments.BubblePop == 2)
            || (Experiments.BubblePop == 3 
            || Experiments.BubblePop == 4) 
            && BubblePopDataManager.PspnBubblePopSoundSwitch != 0))
        {
            SoundController.data.PlayBubbleBurst();
        }
        Transform objTransform = bubble.transform;
        Vector3 defaultPos = objTransform.position;
        float counter = 0;
        while (counter < totalShakeDuration)
        {
            counter += Time.deltaTime;
            float decreaseSpeed = 0.04f;
            Vector3 tempPos = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
            tempPos.z = defaultPos.z;
            objTransform.position = tempPos;
            if (CameraScale.instance.IsZoomedIn())
            {
                SqueezeBubbleOnCollision.canCollide = false;
            }
            yield return null;
        }

        objTransform.position = defaultPos;
    }

    public void BubbleClicked()
    {
        bubble.GetComponent<Button>().interactable = false;
        switch (index)
        {
            case 0:
                Track.TrackCounter("dialog", "", "", "bubble", "click", "bubble_reward", "", "", "");
                break;
            case 1:
                Track.TrackCounter("dialog", "", "", "bubble", "click", "bubble_w2e", "", "", "");
                break;
            case 2:
                Track.TrackCounter("dialog", "", "", "bubble", "click", "bubble_xpromo", "", "", "");
                break;
            case 3:
                Track.TrackCounter("dialog", "", "", "bubble", "click", "bubble_iap", "", "", "");
                break;
        }
        StartCoroutine(ShowPopEffect(true));
    }
    IEnumerator ShowPopEffect(bool bubbleTapped)
    {
        rb.velocity = Vector2.zero;
        if ((Experiments.BubblePop == 1 
            || Experiments.BubblePop == 2) 
            || ((Experiments.BubblePop == 3 
            || Experiments.BubblePop == 4) 
            && BubblePopDataManager.PspnBubblePopSoundSwitch != 0))
        {
            SoundController.data.stopSounds();
            SoundController.data.PlayBubblePop();
        }
        bubbleRing.SetActive(false);
        bubbleBase.transform.DOScale(Vector3.one * 1.25f, 0.25f).OnComplete(() =>
        {
            bubbleBase.DOFade(0, 0.25f);
            popBase.transform.DOScale(Vector3.one * 1.5f, 0.25f).OnComplete(() =>
            {
                popBase.DOFade(0, 0.25f);
                giftBox.gameObject.SetActive(false);
            });
            particles.gameObject.transform.SetAsLastSibling();
            particles.Emit(25);
        });
        bubbleOverlay.gameObject.SetActive(false);
        yield return new WaitForSeconds(1f);
        bubble.gameObject.SetActive(false);
        if (bubbleTapped)
        {
            PerformBubbleTap();
        }
        else
        {
            CheckHide();
            yield break;
        }
    }

    void PerformBubbleTap()
    {
        StartCoroutine(TriggerPopup());
    }

    IEnumerator TriggerPopup()
    {
        int coins = GetCoinReward();
        int clickedBubbleIndex = index;
        switch (clickedBubbleIndex)
        {
            case 0:
                string creditCashLogsSource0 = "bubble";
                string detailLogSource0 = "bubble_reward";
                Track.TrackCounter("cash", "earn", creditCashLogsSource0, detailLogSource0, (Economy.TotalCash + coins).ToString(), coins.ToString(), "", "", "");
                UIController.instance.ShowCoinToaster("Congratulations! You have earned %QTY% coins".Replace("%QTY%", "" + coins), CoinToaster.Type.COINS, 2f);
                yield return new WaitForSeconds(0.5f);
                Economy.AddCash(Convert.ToInt32(coins));
                break;
            case 1:
                string creditCashLogsSource1 = "bubble";
                string detailLogSource1 = "bubble_w2e";
                Track.TrackCounter("cash", "earn", creditCashLogsSource1, detailLogSource1, Economy.TotalCash.ToString(), coins.ToString(), "", "", "");
                yield return new WaitForSeconds(0.7f);
                PSScreenManager.ShowPopup<w2eBubblePopup>(powerUpValue);
                break;
            case 2:
                string creditCashLogsSource2 = "bubble";
                string detailLogSource2 = "bubble_xpromo";
                Track.TrackCounter("cash", "earn", creditCashLogsSource2, detailLogSource2, Economy.TotalCash.ToString(), coins.ToString(), "", "", "");
                yield return new WaitForSeconds(0.7f);
                PSScreenManager.ShowPopup<xpromoBubblePopup>(coins);
                break;
            case 3:
                string creditCashLogsSource3 = "bubble";
                string detailLogSource3 = "bubble_iap";
                Track.TrackCounter("cash", "earn", creditCashLogsSource3, detailLogSource3, Economy.TotalCash.ToString(), coins.ToString(), "", "", "");
                yield return new WaitForSeconds(0.5f);
                PSScreenManager.ShowPopup<IapBubblePopup>();
                break;
        }
        CheckHide();
    }

    int GetCoinReward()
    {
        int bubbleCoin = index;
        double coinReward = BubblePopDataManager.PspnBubblePopRewardMultiplier[0];
        if (Experiments.BubblePop == 3 
            || Experiments.BubblePop == 4)
        {
            if (Game.GetLastTenDauDays() < BubblePopDataManager.PspnBubblePopForLowEngagedUsers
                && Game.DaysSinceInstall > 10)
            {
                coinReward = BubblePopDataManager.PspnBubblePopRewardMultipleForLowEngaged[0] * coinReward;
                higherReward = true;
            }
        }
        if(Game.IsPayer)
        {
            coinReward *= 0.7;
        }
        if (bubbleCoin == 1
            || bubbleCoin == 2
            || bubbleCoin == 3)
        {
            PlayCoinAnimation();
            GameController.data.UpdateCoins();
            Economy.AddCash(Convert.ToInt32(coinReward));
            GameEvents.RaiseOnRefreshEconomyWithAnim();
        }

        return Convert.ToInt32(coinReward);
    }

    void PlayCoinAnimation()
    {
        Vector2 posA = giftBox.gameObject.transform.position;
        Vector2 posB = GameController.data.coinsCounterObj.GetComponent<CoinsCounterObj>().CoinPos;
        AnimationManager.Style.BurstAnimation(UIController.instance.CoinPrefabGetter, this.transform, posA, posB, 10,
            0.5f, 3f, 0.4f, 0.5f, 0.25f, 1f);
    }

    static IEnumerator DownloadIconForGame(string gameIconName)
    {
        Sprite cachedIcon = QuestCenterScreen.GetIconForGame(gameIconName);
        if(cachedIcon == null)
        {
            string url = Constants.Setting("CDN_SERVER", "https://cdn.example/") + "misc_web_server/quests/images/icons/"+gameIconName;
            WWW www = new WWW(url);
            Texture2D tex = new Texture2D(128, 128, TextureFormat.RGB565, false);
            yield return www;
            
            if (www.error != null)
            {
                Debug.LogError("Issue while downloading game Icon" + www.error);
            }
            else
            {
                www.LoadImageIntoTexture(tex);
                Sprite gameSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                BubblePopDataManager.gameIcon = gameSprite;
                QuestCenterScreen.AddIconToMap(gameIconName, gameSprite);
            }
        }
        else
        {
            BubblePopDataManager.gameIcon = cachedIcon;
        }
    }

    static IEnumerator DownloadCreativeForGame(string creativeName)
    {
        Sprite cachedIcon = BubblePopDataManager.GetCreativeForGame(creativeName);
        if(cachedIcon == null)
        {
            string url = Constants.Setting("CDN_SERVER", "https://cdn.example/") + "misc_web_server/quests/images/bubblePop/creatives/"+creativeName;
            WWW www = new WWW(url);
            Texture2D tex = new Texture2D(883, 484, TextureFormat.RGB565, false);
            yield return www;
            
            if (www.error != null)
            {
                Debug.LogError("Issue while downloading game creative" + www.error);
            }
            else
            {
                www.LoadImageIntoTexture(tex);
                Sprite gameSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                BubblePopDataManager.gameCreative = gameSprite;
                BubblePopDataManager.AddCreativeToMap(creativeName, gameSprite);
            }
        }
        else
        {
            BubblePopDataManager.gameCreative = cachedIcon;
        }
    }

    void OnDisable()
    {
        if((Experiments.BubblePop == 1 
            || Experiments.BubblePop == 2) 
            || ((Experiments.BubblePop == 3 
            || Experiments.BubblePop == 4) 
            && BubblePopDataManager.PspnBubblePopSoundSwitch != 0))
        {
            SoundController.data.stopSounds();
        }
        GameEvents.OnHideBubblePopup -= HidePopup;
    }

    void HidePopup()
    {
        StartCoroutine(ShowPopEffect(false));
    }

    public override void DoBeforeHide()
    {
        index = -1;
    }

    public static bool CanShowBubbleOnGameboard()
    {
        if (GameController.IsCurrentGameInProgress
            && !GameController.currentGame.IsBroadcastInitatedGame()
            && BubblePopDataManager.CanShowBubblePopAnimation(-1)
            && ((Experiments.BubblePop == 1 
                || Experiments.BubblePop == 2) 
                || ((Experiments.BubblePop == 3 
                || Experiments.BubblePop == 4)
                && !BubblePopDataManager.timeBasedTrigger)))
        {
            return true;
        }
        else
        {
            Bubble.index = -1;
            return false;
        }
    }
}
