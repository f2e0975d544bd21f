/*
 * Shows username search results by reusing a pool of row panels under one container, plus a
 * no-results panel and an invite panel. init fills rows from a map. HidePanels deactivates and
 * detaches the rows, so the next init starts from an empty container. SendLink shares an invite
 * link and records the invite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UsernameScreen : MonoBehaviour
{
    [Space]
    [Header("PREFAB_REFERENCES")]
    public GameObject usernameObjPrefab;
    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    public GameObject invitePanel;
    public Button inviteButton;
    public GameObject panelContainer;
    public GameObject noResultPanel;

    /// <summary>
    /// Set in Awake to the most recently woken instance.
    /// </summary>
    public static UsernameScreen instance;

    /// <summary>
    /// Pool of row objects, reused by position; entries are added but never removed.
    /// </summary>
    private List<GameObject> usernamePanelList = new List<GameObject>();
    private string track_g = "";
    private string wordSearched = "";

    private void Awake()
    {
        instance = this;
    }


    /// <summary>
    /// Picks the tracking label and the searched text from the screen showing the search; on any
    /// other screen both keep their last values.
    /// </summary>
    private void OnEnable()
    {
        if (Util.CurScreen == Screens.CREATE_SCREEN)
        {
            track_g = "search_create";
            wordSearched = CreateScreen.instance.SearchedName;
        }
        else if (Util.CurScreen == Screens.FRIENDS_SCREEN)
        {
            track_g = "search_friend";
            wordSearched = UIController.instance.GetFriendsScreenSearchedName();
        }

        Track.TrackCounter("dialog", "", "", "search_results", "view", track_g, "", "", "");
    }

    /// <summary>
    /// Each map entry takes the pooled panel at the same position, or a new one, and that panel is
    /// moved to the end of the container and given the entry's value. With three results and five
    /// pooled panels, panels 0 to 2 are reused and 3 and 4 are untouched. The last row's divider is
    /// hidden by child index, which assumes the container holds only this call's rows, as
    /// HidePanels leaves it.
    /// </summary>
    public void init(Dictionary<string, object> usernameProfileMap)
    {
        GameObject panel = null;
        int index = 0;
        int curPanelLength = usernamePanelList.Count;
        int dataLength = usernameProfileMap.Count;

        if (dataLength > 0)
        {
            foreach (KeyValuePair<string, object> data in usernameProfileMap)
            {
                if (index < curPanelLength)
                {
                    panel = usernamePanelList[index];
                }
                else
                {
                    panel = null;
                }

                // A missing pooled entry leads to a new instance being created and appended to the
                // pool.
                if (panel == null)
                {
                    panel = Instantiate(usernameObjPrefab);
                    usernamePanelList.Add(panel);
                }
                else
                {
                    panel.SetActive(true);
                }

                index++;

                panelContainer.SetActive(true);
               
                panel.transform.SetParent(panelContainer.transform);
                panel.transform.SetAsLastSibling();
                panel.transform.localScale = Constants.VECTOR3_ONE;
                panel.GetComponent<FriendPanel>().InitSearchPanel(data.Value);
            }

            panelContainer.transform.GetChild(dataLength - 1).GetComponent<FriendPanel>().HidePartitionLine();
            noResultPanel.SetActive(false);
        }
        else
        {
            // An empty map shows only the no-results panel; the invite panel is shown in both
            // cases.
            noResultPanel.SetActive(true);
						panelContainer.SetActive(false);
        }
				ShowInvitePanel();
	}

	private void ShowInvitePanel()
	{
		invitePanel.SetActive(true);

		// Listeners are cleared before adding, so repeated init calls leave one SendLink handler
		// per button.
		inviteButton.onClick.RemoveAllListeners();
		inviteButton.onClick.AddListener(SendLink);

		invitePanel.GetComponent<Button>().onClick.RemoveAllListeners();
		invitePanel.GetComponent<Button>().onClick.AddListener(SendLink);
	}

	//Hiding UsernamePanels and disabling NotFoundPanel
	public void HidePanels(bool onlyPanels = false)
	{
        // Rows are detached as well as hidden, so the next init finds the container empty. Unless
        // onlyPanels is set, the friend list of the create or friends screen on top is asked to
        // show again.
        GameObject panel = null;
        int curPanelLength = usernamePanelList.Count;

        for (int i = 0; i < curPanelLength; i++)
        {
            panel = usernamePanelList[i];
            // Skips pool entries whose objects were destroyed, since those compare equal to null
            // in Unity.
            if (panel == null) continue;
            panel.SetActive(false);
			panel.transform.SetParent(null, false);
		}

        invitePanel.SetActive(false);
        noResultPanel.SetActive(false);


        // This is added to show the friends list whenever the usersearch box turns offf.
        if (!onlyPanels)
        {

			WellaLor.TweenedScreen currentScreen = PSScreenManager.GetTopMostTweenedScreen();
			if (currentScreen != null && currentScreen.GetType() == typeof(CreateScreen))
			{
                 CreateScreen.RaiseShowFriendListPanelEvent();
			}
			else
				if (currentScreen != null && currentScreen.GetType() == typeof(FriendsScreen))
			{
                 FriendsScreen.RaiseShowFriendListPanelEvent();
			}
		}
    }

		/// <summary>
		/// Needs internet; otherwise it shows a notice and stops. The link is read from PlayerPrefs
		/// and shared natively on iOS, with the share text and a newline before it, or through
		/// Util.shareText on Android. On other platforms nothing is shared, but the sound, tracking
		/// and quest updates still run.
		/// </summary>
		void SendLink()
    {
        UIController.instance.HideKeyboard();

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        String link = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
           
                var appLink = new System.Text.StringBuilder () ;
                appLink.Append (Library.Strings.DYNAMIC_LINK_TEXT).Append ("\n").Append (link);

         
            IOSBridge.ShareText(appLink.ToString());

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Util.shareText(link, Library.Strings.DYNAMIC_LINK_TEXT, track_g);
        }
        SoundController.data.playTap();


        Track.TrackCounter("dialog", "", "", "search_results", "invite", track_g, "", "", "");
        // Two weekly quest tasks are advanced for each invite, then the quest in-progress flag is
        // cleared.
        Game.UpdateWeeklyQuestTaskProgress(4);
        Game.UpdateWeeklyQuestTaskProgress(14);
        Game.QuestUpdateInProgress = false;

    }

}
