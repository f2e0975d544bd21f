/*
 * Keeps the count of each mystery box type in Game.MysteryBoxList, indexed by the Mbox value, and
 * changes the counts as boxes are earned or used. Each successful change is written back to Game
 * and followed by a refresh of the claim panel or the game list. Using a box also unhooks reward
 * handlers from the bingo popup's close event.
 */
using System;
using System.Collections.Generic;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GameController;

public class MysteryBox {

    const int SINGLE_MYSTERY_BOX = 1;
    public enum Mbox { BRONZE, SILVER, GOLD };
    List<int> mBoxList { get { return Game.MysteryBoxList; } set { mBoxList = value; } }

    /// <summary>
    /// The enum value is the list index, so GOLD adds one at index 2; tracking then sends the
    /// updated count.
    /// </summary>
    public void MysteryBoxEarned(Mbox typeOfBox, string track_o = "") {
        int typeIndex = (int)typeOfBox;
        mBoxList[typeIndex] += 1;
        // Writes the list back to Game, which marks the game data for the next sync.
        Game.MysteryBoxList = mBoxList;
        CheckAndUpdateMysteryBoxClaimPanel();

        Track.TrackCounter("mystery_box", "earn", typeOfBox.ToString().ToLower(), track_o, GetMysterBoxCount(typeOfBox).ToString(), SINGLE_MYSTERY_BOX.ToString(), "", "", "");
    }

    public void MysteryBoxUsed(Mbox typeOfBox) {
        if (mBoxList == null || mBoxList.Count == 0) {
            Debug.LogError("Cannot consume anything from mystery box");
            return;
        } else {
            int typeIndex = (int)typeOfBox;
            // A count at zero or below is clamped to 0 in the list, and the method returns without
            // writing back or refreshing.
            if (mBoxList[typeIndex] <= 0) {
                Debug.LogError("Cannot consume more " + typeOfBox.ToString() + " type of boxes");
                mBoxList[typeIndex] = 0;
                return;
            } else {
                mBoxList[typeIndex] -= 1;
                Game.MysteryBoxList = mBoxList;
                CheckAndUpdateMysteryBoxClaimPanel();
                ResetDelegateMethodCalls();
            }
        }
    }

    public int GetMysterBoxCount(Mbox typeOfBox) {
        // Returns 0 when the list is missing or empty.
        if (mBoxList == null || mBoxList.Count == 0) {
            return 0;
        }
        int typeIndex = (int)typeOfBox;
        return mBoxList[typeIndex];
    }

    void CheckAndUpdateMysteryBoxClaimPanel() {
        // Nothing refreshes unless the game list exists. With the claim panel present, the panel
        // hides when all three counts are zero and re-renders through init when it is already
        // visible. In every other case the game list is repopulated only if MpGameListV2 is the
        // top screen.
        if (MpGameList.instance == null) {
            return;
        }

        if (MysteryBoxClaimPanel.instance != null) {
            if (GetMysterBoxCount(Mbox.BRONZE) == 0 &&
                 GetMysterBoxCount(Mbox.SILVER) == 0 &&
                 GetMysterBoxCount(Mbox.GOLD) == 0) {
                MysteryBoxClaimPanel.instance.Panel.SetActive(false);
            } else {
                if (MysteryBoxClaimPanel.instance.Panel.activeSelf) {
                    MysteryBoxClaimPanel.instance.init();
                } else if (MpGameList.instance != null && PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2))) {
                    MpGameList.instance.RepopulateMainList();
                }
            }
        } else if (MpGameList.instance != null && PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2))) {
            MpGameList.instance.RepopulateMainList();
        }
    }

    void ResetDelegateMethodCalls() {
        // The quest-complete handler is removed only once no silver boxes remain; the reward popup
        // handler is removed whenever GameController.data exists.
        if (GetMysterBoxCount(Mbox.SILVER) == 0) {
            BingoPopup.DoOnClose -= GameController.ShowQuestCompletePopup;
        }

        if (GameController.data != null) {
            BingoPopup.DoOnClose -= GameController.data.ShowMysteryBoxRewardPopup;
        }
    }
}
