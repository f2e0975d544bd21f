/*
 * Fills a shareable profile card with the player's statistics, recent quest badges and best word,
 * then shares a screenshot of it. Each time the object is enabled, FillData populates every field
 * from Game and the panel slides up. LoadBadges clones the badge holder's first child as a
 * template, and MakeBestWord rebuilds the word as letter tiles with a score bubble after the last
 * one. The three share methods differ only in the package passed to
 * UIController.ShareWithScreenShot and the tracked label, and each refuses to share in the editor
 * or when offline.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;


/// <summary>
/// Shares the screen for sharing word profile
/// </summary>
public class ProfileScreenShare : MonoBehaviour 
{
    [Header("References")]
	public RectTransform panel;
	public Image backgroundOverlay;
	public Slider winLostPercentage;
	public TMP_Text winPercentage;
    public TMP_Text winCount;
	public TMP_Text lostPercentage;
    public TMP_Text lostCount;
	public RectTransform badgeHolder;
	public TMP_Text averageWordScore;
	public TMP_Text highestGameScore;
	public RectTransform wordContainer;
	public Image scoreBubble;
	public RectTransform sharePointA;
	public RectTransform sharePointB;
	public RectTransform sharePointC;
	/// <summary>
	/// Set by FillData from a prefix, the user's ref id and the current timestamp, and reused by
	/// every share call until the next fill.
	/// </summary>
	public string screenshotFilename = string.Empty;

    /// <summary>
    /// Badge template, taken from the badge holder's first child in LoadBadges.
    /// </summary>
    private GameObject badgeImage;

    void OnEnable()
    {
        FillData();
        AnimationManager.Style.AnimateSlideupPanel(0, panel.gameObject, backgroundOverlay);
    }

	public void HidePopup()
	{
		// Destroy is deferred to the end of the frame, so the close event below is still tracked.
		Destroy(gameObject);
		Track.TrackCounter("dialog", "", "", "profile_share", "close", "", "", "", "");
	}

    public void FillData()
	{
		averageWordScore.text = Game.GetAverageWordScore().ToString();
		highestGameScore.text = Game.HighestScore.ToString();
		winPercentage.text = Mathf.RoundToInt(Game.WinPercentage).ToString() + " %";
		lostPercentage.text = Mathf.RoundToInt(Game.LossPercentage).ToString() + " %";
        winCount.text = Game.WinValue.ToString() + " Won";
        lostCount.text = Game.LossValue.ToString() + " Lost";
		
		float t = 0.0f;
		// Equal percentages, such as 0 and 0, centre the slider at 0.5; otherwise the value is the
		// win share, e.g. 62.5 gives 0.625.
		if (Game.WinPercentage == Game.LossPercentage)
		{
			t = 0.5f;
		}
		else
		{
			t = (float)Game.WinPercentage / 100f;
		}
        winLostPercentage.value = t;

		// Without a positive best word score, the whole word section is hidden.
		if (Game.BestWordScore > 0)
		{
			MakeBestWord();
        }
		else
		{
			wordContainer.parent.gameObject.SetActive(false);
		}

		LoadBadges();
        
		screenshotFilename = "ww_user_profile_" + User.RefId + Util.GetCurrentTimestamp();
		Track.TrackCounter("dialog", "", "", "profile_share", "view", "", "", "", "");
	}

	public void LoadBadges()
	{
		// QuestsCompleted is read as a list of ids followed by one trailing character, which is
		// cut off before parsing.
		if (Game.QuestsCompleted.Length > 0)
		{
			// Destroy is deferred until the end of the frame, so CreateBadge can still clone the
			// captured template during this call.
			badgeImage = badgeHolder.GetChild(0).gameObject;
			Destroy(badgeHolder.GetChild(0).gameObject);
			string questsCompletedArrayStr = Game.QuestsCompleted.Substring(0, Game.QuestsCompleted.Length - 1);
			int[] questsCompletedArrayInt = Util.StringToIntArray(questsCompletedArrayStr);
			// Walks back from the last id and shows at most six: with 10 ids it makes badges for
			// indexes 9 down to 4, and with 3 ids it breaks after index 0.
			for (int i = questsCompletedArrayInt.Length - 1; i >= questsCompletedArrayInt.Length - 6; i--)
			{
				if (i < 0)
				{
					break;
				}

				CreateBadge(questsCompletedArrayInt[i]);
			}
			// When badges are shown, the word shrinks to 0.65 scale; without them the badge row is
			// hidden and the word keeps full size.
			wordContainer.localScale = new Vector3(0.65f, 0.65f, 0.65f);
		}
		else
		{
			badgeHolder.parent.gameObject.SetActive(false);
            wordContainer.localScale = Vector3.one;
        }
	}

	void CreateBadge(int questId)
	{
		Sprite sprite = WeeklyQuests.GetSpriteForQuestId(questId);
		// Each badge is a clone of the template parented to the holder, with its Image turned on
		// and set to the quest's sprite.
		Image badge = Instantiate(badgeImage, badgeHolder.transform).GetComponent<Image>();
		badge.enabled = true;
		badge.sprite = sprite;
	}

	void MakeBestWord()
	{
		// A best word id below 1 hides the score bubble and leaves the container untouched.
		if (Game.BestWordId < 1)
		{
			scoreBubble.gameObject.SetActive(false);
		}
		else
		{
			string bestWord = WordListManager.GetWordForIndex(Game.BestWordId);
			scoreBubble.gameObject.SetActive(true);

			// Destroy is deferred, so childCount stays fixed through the loop and every child
			// except the last one is removed.
			for (int i = 0; i < wordContainer.transform.childCount - 1; i++)
			{
				GameObject tile = wordContainer.transform.GetChild(i).gameObject;
				Destroy(tile);
			}

			int wordLength = bestWord.Length;
			// Tiles are 70 units apart, starting near 570 less half the word: 5 letters give 570 -
			// 2*70 = 430, minus 30 for odd length, so tiles sit at 400, 470, 540, 610 and 680; 4
			// letters start at 430.
			float posx = 570 - (wordLength / 2) * 70;
			float posy = -50f;
			if (wordLength % 2 == 1)
			{
				posx -= 30;
			}

			foreach (char c in bestWord)
			{
				GameObject j = Instantiate(UIController.instance.tileImage, new Vector3(posx, posy, 0), Quaternion.identity);
				j.transform.GetChild(0).GetComponent<Text>().text = c.ToString().ToUpper();
				posx += 70;
				// SetParent with false keeps the local values, so posx and posy become positions
				// inside the container.
				j.transform.SetParent(wordContainer.transform, false);
				j.transform.SetAsLastSibling();
				j.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			}

			scoreBubble.transform.GetChild(0).GetComponent<Text>().text = Game.BestWordScore.ToString();
			// The last child is now the final tile appended, so the bubble sits 38 right and 30 up
			// from it and is then moved to the end of the sibling order.
			scoreBubble.transform.localPosition = wordContainer.transform.GetChild(wordContainer.transform.childCount - 1).localPosition + new Vector3(38f, 30f, 0f);
			scoreBubble.transform.SetAsLastSibling();
		}
	}

	public void ShareToFacebook()
	{
		// Sharing is refused in the editor as well as offline, and both cases are reported as no
		// internet.
		if (!UIController.instance.CheckForInternet(false) || Application.isEditor)
		{
			UIController.instance.ShowInPlayNotif("", "noInternet", null);
			return;
		}

		Track.TrackCounter("dialog", "", "", "profile_share", "fb", "", "", "", "");

		UIController.instance.ShareWithScreenShot(sharePointA.transform, sharePointB.transform, sharePointC.transform, "com.facebook.katana", ProfileShareString,
			screenshotFilename, "", PlayerPrefs.GetString("SHARE_REFID_DYNAMIC_LINK"), 8, "profile");

		// After the share is handed off, weekly quest task 13 is advanced and the in-progress flag
		// is cleared.
		Game.UpdateWeeklyQuestTaskProgress(13);
		Game.QuestUpdateInProgress = false;
	}

	public string ProfileShareString
	{
		get
		{
			// e.g. a 66.7 win percentage replaces %PERCENTAGE% with 67%.
			return Library.Strings.PROFILE_SHARE_TEXT.Replace("%PERCENTAGE%", Mathf.RoundToInt(Game.WinPercentage) + "%");
		}
	}

	public void ShareToTwitter()
	{
		if (!UIController.instance.CheckForInternet(false) || Application.isEditor)
		{
			UIController.instance.ShowInPlayNotif("", "noInternet", null);
			return;
		}

		Track.TrackCounter("dialog", "", "", "profile_share", "twitter", "", "", "", "");

		UIController.instance.ShareWithScreenShot(sharePointA.transform, sharePointB.transform, sharePointC.transform, "com.twitter.android", ProfileShareString,
			screenshotFilename, "", PlayerPrefs.GetString("SHARE_REFID_DYNAMIC_LINK"), 8, "profile");

		Game.UpdateWeeklyQuestTaskProgress(13);
		Game.QuestUpdateInProgress = false;
	}

    private void OnDisable()
    {
        // Disabling destroys the popup only while the profile screen still holds a share popup
        // reference.
        if( ProfileScreen.instance.profileScreenShare != null )
        {
            Destroy(this.gameObject);
        }
    }

    public void OtherShare()
	{
		if (!UIController.instance.CheckForInternet(false) || Application.isEditor)
		{
			UIController.instance.ShowInPlayNotif("", "noInternet", null);
			return;
		}

		Track.TrackCounter("dialog", "", "", "profile_share", "other", "", "", "", "");

		// An empty package id is passed here, where the other two share methods pass fixed ones.
		UIController.instance.ShareWithScreenShot(sharePointA.transform, sharePointB.transform, sharePointC.transform, "", ProfileShareString,
			screenshotFilename, "", PlayerPrefs.GetString("SHARE_REFID_DYNAMIC_LINK"), 8, "profile");

		Game.UpdateWeeklyQuestTaskProgress(13);
		Game.QuestUpdateInProgress = false;
	}
}
