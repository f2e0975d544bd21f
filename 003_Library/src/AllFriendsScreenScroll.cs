/*
 * Shows the player's friends in a recycled scroll list, with a name search and an invite panel
 * when nothing matches. Start loads friend ids, turns them into PlayerInfo entries sorted by name
 * and hands them to OnItemCountChangeRequested, which copies them into the adapter data and resets
 * the item count. Each visible row is then bound in UpdateViewsHolder from searchedFriends when it
 * has entries, else from allFriends, so row indexes follow whichever list was last filled.
 * Submitting the input field runs SearchUser, which rebuilds the filter and swaps between the list
 * and the invite panel; ClearText empties the field and reruns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using frame8.Logic.Misc.Visual.UI;
using frame8.ScrollRectItemsAdapter.Util;
using Library;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

public class AllFriendsScreenScroll : SRIA<FriendsScrollParams, BaseItemViewsHolder>
{
	/// <summary>
	/// Points at the instance whose Awake ran last; Unity runs Awake before Start, so it is set
	/// before the list fills.
	/// </summary>
	public static AllFriendsScreenScroll instance;
	[Space]
	[HeaderAttribute("GameObjects")]
	public GameObject clearText;
	public GameObject content;
	public GameObject noFriendsInvitePanel;
	/// <summary>
	/// Full friend list sorted by name, filled in Start; it is the unfiltered source that search
	/// narrows.
	/// </summary>
	List<PlayerInfo> allFriends = new List<PlayerInfo>();
	/// <summary>
	/// Matches for the current search text; while it is empty, row binding falls back to
	/// allFriends.
	/// </summary>
	List<PlayerInfo> searchedFriends = new List<PlayerInfo>();
	public WELRERENInputField inputField;
	/// <summary>
	/// The list the last bound row or click read from; it is reassigned to one of the other two
	/// lists, not filled itself.
	/// </summary>
	List<PlayerInfo> friendsList = new List<PlayerInfo>();
	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		base.Start();
		List<string> pls = FriendsDataManager.GetAllFriends();
		allFriends = FriendsDataManager.ConvertRefidListToPlayerInfoList(pls);
		allFriends = allFriends.OrderBy(go => go.Name).ToList();
		if (allFriends.Count > 0)
		{
			content.gameObject.SetActive(true);
			noFriendsInvitePanel.SetActive(false);

		}
		else
		{
			content.gameObject.SetActive(false);
			noFriendsInvitePanel.SetActive(true);
		}
		OnItemCountChangeRequested(allFriends.Count, allFriends);
	}
	void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so each enable adds exactly one handler.
		inputField.OnSubmit += SearchUser;
		Util.CurScreen = (int)CURRENTSCREEN.ALLFRIENDS;
		Track.TrackCounter("dialog", "", "", "all_friends", "view", "", "", "", "");
		DestroyNativeInputfield();
	}

	void OnDisable()
	{
		inputField.OnSubmit -= SearchUser;
	}
	void OnItemCountChangeRequested(int listCount, List<PlayerInfo> friends)
	{
		// Data is cleared before refilling so ResetItems sees only the given list; listCount is
		// expected to equal friends.Count.
		_Params.Data.Clear();
		foreach (var friend in friends)
		{
			_Params.Data.Add(friend);
		}
		ResetItems(listCount, false, false);
	}

	protected override BaseItemViewsHolder CreateViewsHolder(int itemIndex)
	{
		var instance = new FriendsListDialogPrefabHolder();
		instance.Init(_Params.itemPrefab, itemIndex, true, true);

		return instance;
	}

	protected override void UpdateViewsHolder(BaseItemViewsHolder newOrRecycled)
	{
		string colorKey = "Friend";
		friendsList = allFriends;
		if (searchedFriends.Count != 0)
		{
			friendsList = searchedFriends;
		}
		// ItemIndex is the row's position in the adapter data, which mirrors the chosen list, e.g.
		// index 2 with three search hits gives the third hit.
		PlayerInfo someFriend = friendsList[newOrRecycled.ItemIndex];
		newOrRecycled.root.gameObject.GetComponent<FriendPanel>().init(someFriend, "friend_screen", FriendPanel.Type.Active, false);

		// Only the final row, index Data.Count - 1, has its separator line hidden.
		if (newOrRecycled.ItemIndex == _Params.Data.Count - 1)
		{
			newOrRecycled.root.gameObject.GetComponent<FriendPanel>().HidePartitionLine();
		}

		// Rows are recycled, so old listeners are dropped first; otherwise a reused row would fire
		// once per earlier binding.
		newOrRecycled.root.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
		newOrRecycled.root.gameObject.GetComponent<Button>().onClick.AddListener(() => OnPanelClick(newOrRecycled));

	}

	public void OnPanelClick(BaseItemViewsHolder newOrRecycled)

	{

		// Without a connection a notice is shown and nothing is tracked or opened.
		if (!UIController.instance.CheckForInternet(false))
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		Track.TrackCounter("dialog", "", "", "all_friends", "play", "", "", "", "");
		if (searchedFriends.Count != 0)
		{
			friendsList = searchedFriends;
		}

		// The third argument is a callback that starts a new game with the clicked friend; it
		// reads friendsList and the holder's ItemIndex when it runs, not when it is created.
		FriendsScreen.RaiseOnShowProfileStatsEvent(friendsList[newOrRecycled.ItemIndex].RefId, friendsList[newOrRecycled.ItemIndex].Name, () => UIController.instance.CreateNewGameWithFbFriend(friendsList[newOrRecycled.ItemIndex], "all_friends", "friend_screen", "", false), FriendPanel.Type.AllFriends);
	}
	public void SearchUser()
	{
		ToggleClearText();
		searchedFriends.Clear();
		if (!string.IsNullOrWhiteSpace(inputField.text))
		{
			CheckAndPopulateSearchFriends();
			// With no match the list is hidden behind the invite panel and the adapter data is
			// left as it was.
			if (searchedFriends.Count == 0)
			{
				content.gameObject.SetActive(false);
				noFriendsInvitePanel.SetActive(true);
			}
			else
			{
				content.gameObject.SetActive(true);
				noFriendsInvitePanel.SetActive(false);
				OnItemCountChangeRequested(searchedFriends.Count, searchedFriends);
			}
		}
		else
		{
			// Blank text restores the full sorted list, or the invite panel when there are no
			// friends at all.
			if (allFriends.Count == 0)
			{
				content.gameObject.SetActive(false);
				noFriendsInvitePanel.SetActive(true);
			}
			else
			{
				content.gameObject.SetActive(true);
				noFriendsInvitePanel.SetActive(false);
				OnItemCountChangeRequested(allFriends.Count, allFriends);
			}
		}
	}

	public void CheckAndPopulateSearchFriends()
	{
		// Case-insensitive substring match on the name, e.g. text "an" keeps "Dan" and "ANNA"; a
		// new list replaces the old one.
		searchedFriends = allFriends.Where(obj => obj.Name.ToLower().Contains(inputField.text.ToLower())).ToList();
	}
	public void ToggleClearText()
	{

		if (string.IsNullOrWhiteSpace(inputField.text))
		{
			clearText.SetActive(false);
		}
		else
		{
			clearText.SetActive(true);
		}
	}

	public void ClearText()
	{
		searchedFriends.Clear();
		// An empty field makes SearchUser take its blank-text branch and show all friends again.
		inputField.text = string.Empty;
		SearchUser();
	}

	public void SendInvite()
	{
		UIController.instance.HideKeyboard();
		Track.TrackCounter("dialog", "", "", "all_friends", "share", "", "", "", "");
		// The share event above is tracked before this check, so it is counted even when offline.
		if (!UIController.instance.CheckForInternet(false))
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}
		string link = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");
		// iOS gets the text and link joined by a newline, Android gets them as separate arguments,
		// and other platforms share nothing but still run the tracking and quest updates below.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Strings.DYNAMIC_LINK_TEXT).Append("\n").Append(link);
			IOSBridge.ShareText(sb.ToString());
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			Util.shareText(link, Strings.DYNAMIC_LINK_TEXT, "search_friend");
		}
		SoundController.data.playTap();
		Track.TrackCounter("dialog", "", "", "search_results", "invite", "search_friend", "", "", "");
		// Both the invite and visit weekly quest tasks advance on every invite attempt, then the
		// in-progress flag is reset.
		Game.UpdateWeeklyQuestTaskProgress(TaskDescriptions.INVITE_FRNDS, null);
		Game.UpdateWeeklyQuestTaskProgress(TaskDescriptions.VISIT_UR_FRNDS, null);
		Game.QuestUpdateInProgress = false;
	}

	public void DestroyNativeInputfield()
	{
		//----do nothing
	}
}
