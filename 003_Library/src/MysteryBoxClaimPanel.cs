/*
 * Draws the mystery box claim panel: the count of each type, dimmed icons for empty types, and a
 * claim button whose handler depends on the total. init reads the counts through Game.MysteryBox
 * every time it runs, and MysteryBox calls it again after a count change while the panel is
 * visible. Clicks open the mystery box reward popup through UIController and send a tracking
 * counter.
 */
using System;
using Coffee.UIExtensions;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static GameController;

public class MysteryBoxClaimPanel : MonoBehaviour {

    /// <summary>
    /// Set in Awake to the latest instance; MysteryBox reads it to reach the panel.
    /// </summary>
    public static MysteryBoxClaimPanel instance;

    private const string CLAIM_ALL_TEXT = "CLAIM ALL";
    private const string CLAIM_TEXT = "CLAIM";
    const int SINGLE_MYSTERY_BOX_COUNT = 1;
    const int ZERO_MYSTERY_BOX_COUNT = 0;

    /// <summary>
    /// Assigned in OnEnable to this object, so Panel stays null until the component has first been
    /// enabled.
    /// </summary>
    GameObject panel;
    public GameObject Panel { get { return panel; } }
    int totalMysteryBoxCount = 0;

    bool claimSingleBox = true;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public TMP_Text bronzeBoxCountText;
    public TMP_Text silverBoxCountText;
    public TMP_Text goldBoxCountText;
    public TMP_Text claimButtonText;
    public Button claimButton;

    [Space]
    [Header("UI EFFECT REFERENCES")]
    public UIEffect goldenBox;
    public UIEffect silverBox;
    public UIEffect bronzeBox;

    private int bronzeBoxCount { get { return Game.MysteryBox.GetMysterBoxCount(MysteryBox.Mbox.BRONZE); } }
    private int silverBoxCount { get { return Game.MysteryBox.GetMysterBoxCount(MysteryBox.Mbox.SILVER); } }
    private int goldenBoxCount { get { return Game.MysteryBox.GetMysterBoxCount(MysteryBox.Mbox.GOLD); } }

    private void Awake() {
        instance = this;
    }

    void OnEnable() {
        panel = gameObject;
    }

    public void init() {
        // Counts above 9 show as 9+, so 12 shows 9+ while 9 shows 9.
        bronzeBoxCountText.text = bronzeBoxCount > 9 ? "9+" : bronzeBoxCount.ToString();
        silverBoxCountText.text = silverBoxCount > 9 ? "9+" : silverBoxCount.ToString();
        goldBoxCountText.text = goldenBoxCount > 9 ? "9+" : goldenBoxCount.ToString();

        // An empty type gets its UIEffect on and its image faded to 0.73 alpha at once, since the
        // duration is zero; a type with boxes gets the effect off and full alpha.
        if (bronzeBoxCount <= ZERO_MYSTERY_BOX_COUNT) {
            bronzeBox.enabled = true;
            bronzeBox.GetComponent<Image>().DOFade(0.73f, 0);
        } else {
            bronzeBox.enabled = false;
            bronzeBox.GetComponent<Image>().DOFade(1f, 0);
        }

        if (silverBoxCount <= ZERO_MYSTERY_BOX_COUNT) {
            silverBox.enabled = true;
            silverBox.GetComponent<Image>().DOFade(0.73f, 0);
        } else {
            silverBox.enabled = false;
            silverBox.GetComponent<Image>().DOFade(1f, 0);
        }

        if (goldenBoxCount <= ZERO_MYSTERY_BOX_COUNT) {
            goldenBox.enabled = true;
            goldenBox.GetComponent<Image>().DOFade(0.73f, 0);
        } else {
            goldenBox.enabled = false;
            goldenBox.GetComponent<Image>().DOFade(1f, 0);
        }

        totalMysteryBoxCount = bronzeBoxCount + silverBoxCount + goldenBoxCount;
        claimButtonText.text = totalMysteryBoxCount > SINGLE_MYSTERY_BOX_COUNT ? CLAIM_ALL_TEXT : CLAIM_TEXT;
        // Listeners are cleared because init can run many times; without this, one click would
        // fire several handlers.
        claimButton.onClick.RemoveAllListeners();

        // A total above one gives CLAIM ALL, so 1 bronze and 1 gold make 2. A total of exactly one
        // picks the handler for the one nonempty type. A total of zero adds no listener, so the
        // button does nothing.
        if (totalMysteryBoxCount > SINGLE_MYSTERY_BOX_COUNT) {
            claimButton.onClick.AddListener(ClaimAllButtonClicked);
            claimButton.onClick.AddListener(() => SendClickTracking("all"));
        } else {
            if (bronzeBoxCount > 0 && silverBoxCount == 0 && goldenBoxCount == 0) {
                claimButton.onClick.AddListener(BronzeBoxClicked);
            } else if (bronzeBoxCount == 0 && silverBoxCount > 0 && goldenBoxCount == 0) {
                claimButton.onClick.AddListener(SilverBoxClicked);
            } else if (bronzeBoxCount == 0 && silverBoxCount == 0 && goldenBoxCount > 0) {
                claimButton.onClick.AddListener(GoldenBoxClicked);
            }
        }
    }

    public void BronzeBoxClicked() {
        // With more than one box of this type, false is passed as isSingle to ask for the popup's
        // multiple-box form.
        if (bronzeBoxCount > SINGLE_MYSTERY_BOX_COUNT) {
            claimSingleBox = false;
        }
        if (bronzeBoxCount > 0) {
            ClaimButtonClicked(MysteryBox.Mbox.BRONZE, claimSingleBox);
        }
    }

    public void SilverBoxClicked() {
        if (silverBoxCount > SINGLE_MYSTERY_BOX_COUNT) {
            claimSingleBox = false;
        }
        if (silverBoxCount > 0) {
            ClaimButtonClicked(MysteryBox.Mbox.SILVER, claimSingleBox);
        }
    }

    public void GoldenBoxClicked() {
        if (goldenBoxCount > SINGLE_MYSTERY_BOX_COUNT) {
            claimSingleBox = false;
        }
        if (goldenBoxCount > 0) {
            ClaimButtonClicked(MysteryBox.Mbox.GOLD, claimSingleBox);
        }
    }

    public void ClaimButtonClicked(MysteryBox.Mbox boxType, bool isSingle = true) {
        UIController.instance.ShowMysteryBoxRewardPopup(boxType, false, isSingle, false, false);

        SendClickTracking(boxType.ToString().ToLower());
    }

    /// <summary>
    /// Opens the popup for the first type that has boxes, in the order bronze, silver, gold;
    /// tracking for this path is the separate listener added in init.
    /// </summary>
    public void ClaimAllButtonClicked() {
        if (bronzeBoxCount > 0) {
            UIController.instance.ShowMysteryBoxRewardPopup(MysteryBox.Mbox.BRONZE, false, false, true, false);
        } else if (silverBoxCount > 0) {
            UIController.instance.ShowMysteryBoxRewardPopup(MysteryBox.Mbox.SILVER, false, false, true, false);
        } else if (goldenBoxCount > 0) {
            UIController.instance.ShowMysteryBoxRewardPopup(MysteryBox.Mbox.GOLD, false, false, true, false);
        }
    }
    private void SendClickTracking(string track_f = null) {
        Track.TrackCounter("main", "footer", "game", "mystery_box", track_f, "", "", "", "");
    }
}
