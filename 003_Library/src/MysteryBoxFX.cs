/*
 * Plays the reward reveal for a mystery box. One of the Set*MysteryBox calls spawns that tier's
 * box prefab under this object and tints the glow. ShowCards then starts a coroutine that flies
 * the reward cards onto anchor points, with the layout depending on whether alliance and coins
 * cards are included. Each card's move is chained to the previous move's completion, so the cards
 * land one after another. When MysteryBoxRewardPopup.showLevel1Anim is set, the box and glow are
 * then removed, and the cards move to a final anchor set and hide.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MysteryBoxFX : MonoBehaviour
{
    [Header("Powerups")]
    public RectTransform superSwap;
    public RectTransform wordRadar;
    public RectTransform alliance;
    public RectTransform coins;
    public TMP_Text superswapcount;
    public TMP_Text wordradarcount;
    public TMP_Text alliancecount;
    public TMP_Text coinsCount;

    [Header("Achor Points")]
    public RectTransform pointSetA;
    public RectTransform pointSetB;
    public RectTransform pointSetC;

    [Header("Animator")]
    public Canvas powerupcardsCanvas;
    public Image glow;

    [Header("Color Theme")]
    public Color goldenTheme;
    public Color silverTheme;
    public Color bronzeTheme;

    [Header("Sounds")]
    public AudioSource mysteryBoxAudioSource;
    public AudioClip mysteryboxAudioClip;

    [Header("Prefabs")]
    [SerializeField]
    private GameObject bronzeMysteryBoxPrefab;

    [SerializeField]
    private GameObject silverMysteryBoxPrefab;

    [SerializeField]
    private GameObject goldMysteryBoxPrefab;

    /// <summary>
    /// Box instance from the latest Set*MysteryBox call. The level-one branch of AnimateCards hides
    /// it, so one of those calls must come before ShowCards when that flag is set.
    /// </summary>
    private GameObject _refForMysteryBox;

    private void OnEnable()
    {
        // Mirrors the main sound source's mute state, read only when this object is enabled.
        if(SoundController.data.soundSource.mute == true)
        {
            mysteryBoxAudioSource.mute = true;
        }
        else
        {
            mysteryBoxAudioSource.mute = false;
        }
    }

    private void OnDisable()
    {
        // Stops any clip still playing so it does not carry over after the effect is hidden.
        mysteryBoxAudioSource.loop = false;
        mysteryBoxAudioSource.Stop();
    }

    public void SetGoldenMysteryBox()
    {
        // Each call spawns a new instance, and only the latest is kept in _refForMysteryBox.
        _refForMysteryBox = Instantiate(goldMysteryBoxPrefab, this.transform);
        glow.color = goldenTheme;
    }

    public void SetSilverMysteryBox()
    {
        _refForMysteryBox = Instantiate(silverMysteryBoxPrefab, this.transform);
        glow.color = silverTheme;
    }

    public void SetBronzeMysteryBox()
    {
        _refForMysteryBox = Instantiate(bronzeMysteryBoxPrefab, this.transform);
        glow.color = bronzeTheme;
    }

    public void PlayMysteryboxOpen()
    {
        mysteryBoxAudioSource.loop = false;
        mysteryBoxAudioSource.PlayOneShot(mysteryboxAudioClip);
    }

    public void ShowCards(bool showAlliance, bool showcoins)
    {
        StartCoroutine(AnimateCards(showAlliance, showcoins));
    }

    private IEnumerator AnimateCards(bool showAlliance, bool showcoins)
    {
        // Cards start moving one second after ShowCards is called.
        yield return new WaitForSeconds(1.0f);
        if (showAlliance)
        {
            superSwap.gameObject.SetActive(true);
            wordRadar.gameObject.SetActive(true);
            alliance.gameObject.SetActive(true);
            // With both extras, the four cards go to pointSetB slots 0-3. Each move starts when
            // the previous one ends, so at 0.25 s per move the cards land at 0.25, 0.5, 0.75 and
            // 1.0 s.
            if (showcoins)
            {
                superSwap.DOMove(pointSetB.GetChild(0).GetComponent<RectTransform>().position, 0.25f).OnComplete(() =>
                {
                    wordRadar.DOMove(pointSetB.GetChild(1).GetComponent<RectTransform>().position, 0.25f).OnComplete(() =>
                    {
                        alliance.DOMove(pointSetB.GetChild(2).GetComponent<RectTransform>().position, 0.25f).OnComplete(() =>
                        {
                            coins.gameObject.SetActive(true);
                            coins.DOMove(pointSetB.GetChild(3).GetComponent<RectTransform>().position, 0.25f);
                            coins.DOScale(Vector3.one, 0.25f).OnComplete(() => coins.DOScale(Vector3.one, 0.25f));
                        });
                        alliance.DOScale(Vector3.one, 0.25f).OnComplete(() => alliance.DOScale(Vector3.one, 0.25f));
                    });
                    wordRadar.DOScale(Vector3.one, 0.25f).OnComplete(() => wordRadar.DOScale(Vector3.one, 0.25f));

                });
                // Scale tweens run alongside the moves, growing each card to full size while it
                // travels.
                superSwap.DOScale(Vector3.one, 0.25f).OnComplete(() => superSwap.DOScale(Vector3.one, 0.25f));

            }
            else
            {
                // Without coins, the three cards use pointSetA slots 0-2.
                superSwap.DOMove(pointSetA.GetChild(0).GetComponent<RectTransform>().position, 0.25f).OnComplete(() =>
                {
                    wordRadar.DOMove(pointSetA.GetChild(1).GetComponent<RectTransform>().position, 0.25f).OnComplete(() =>
                    {
                        alliance.DOMove(pointSetA.GetChild(2).GetComponent<RectTransform>().position, 0.25f);
                        alliance.DOScale(Vector3.one, 0.25f).OnComplete(() => alliance.DOScale(Vector3.one, 0.25f));
                    });
                    wordRadar.DOScale(Vector3.one, 0.25f).OnComplete(() => wordRadar.DOScale(Vector3.one, 0.25f));

                });
                superSwap.DOScale(Vector3.one, 0.25f).OnComplete(() => superSwap.DOScale(Vector3.one, 0.25f));
            }
        }
        else if (showcoins)
        {
            superSwap.gameObject.SetActive(true);
            wordRadar.gameObject.SetActive(true);
            coins.gameObject.SetActive(true);
            // Coins only: coins takes slot 2 of pointSetA, the slot alliance would otherwise use.
            superSwap.DOMove(pointSetA.GetChild(0).GetComponent<RectTransform>().position, 0.25f).OnComplete(() =>
            {
                wordRadar.DOMove(pointSetA.GetChild(1).GetComponent<RectTransform>().position, 0.25f).OnComplete(() =>
                {
                    coins.DOMove(pointSetA.GetChild(2).GetComponent<RectTransform>().position, 0.25f);
                    coins.DOScale(Vector3.one, 0.25f).OnComplete(() => coins.DOScale(Vector3.one, 0.25f));
                });
                wordRadar.DOScale(Vector3.one, 0.25f).OnComplete(() => wordRadar.DOScale(Vector3.one, 0.25f));

            });
            superSwap.DOScale(Vector3.one, 0.25f);
        }
        else
        {
            superSwap.gameObject.SetActive(true);
            wordRadar.gameObject.SetActive(true);
            superSwap.DOMove(pointSetA.GetChild(0).GetComponent<RectTransform>().position, 0.25f).OnComplete(() =>
            {
                // With neither extra, word radar goes to slot 2, leaving slot 1 empty between the
                // two cards.
                wordRadar.DOMove(pointSetA.GetChild(2).GetComponent<RectTransform>().position, 0.25f);
                wordRadar.DOScale(Vector3.one, 0.25f).OnComplete(() => wordRadar.DOScale(Vector3.one, 0.25f));
            });
            superSwap.DOScale(Vector3.one, 0.25f).OnComplete(() => superSwap.DOScale(Vector3.one, 0.25f));
        }

        if (MysteryBoxRewardPopup.showLevel1Anim)
        {
            // This second wait starts right after the first tweens are launched, not when they
            // end, so with four cards the last one lands just as the wait elapses.
            yield return new WaitForSeconds(1.0f);
            MysteryBoxRewardPopup.RemoveBackGround?.Invoke();
            _refForMysteryBox.SetActive(false);
            if (glow != null)
            {
                // Destroy on the Image removes only that component and leaves its GameObject in
                // place.
                Destroy(glow);
            }
            // Cards fly to pointSetC one after another and are all hidden once coins arrives;
            // alliance is not moved in this step.
            superSwap.DOMove(pointSetC.GetChild(0).GetComponent<RectTransform>().position, 0.3f).OnComplete(() =>
            {
                wordRadar.DOMove(pointSetC.GetChild(1).GetComponent<RectTransform>().position, 0.25f).OnComplete(() =>
                {
                coins.DOMove(pointSetC.GetChild(2).GetComponent<RectTransform>().position, 0.25f).OnComplete(() =>
                {
                    superSwap.gameObject.SetActive(false);
                    wordRadar.gameObject.SetActive(false);
                    coins.gameObject.SetActive(false);
                });
                });
            });
        }
    }
}
