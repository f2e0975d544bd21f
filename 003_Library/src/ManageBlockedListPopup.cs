/*
 * Shows the user's blocked profiles in a chat popup, with one UnblockPanel for each entry.
 * CheckAndShowBlockedList is the entry point for a fetched list. It either consumes a pending
 * failure flag, or it cancels the chat screen's timeout, hides the shared spinner, creates the
 * popup on first use and fills it. ShowSpinner and HideSpinner move one shared spinner between the
 * chat canvas and the letter tile canvas.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManageBlockedListPopup : MonoBehaviour
{
    public static ManageBlockedListPopup instance;

	public static GameObject screen;

	public Transform container;
	public GameObject unblockPanelPrefab;

    /// <summary>
    /// When true, the next CheckAndShowBlockedList call only clears it and shows nothing.
    /// </summary>
    public static bool fetchBlockListResponseFailed;

	private void Awake()
    {
		instance = this;
		screen = gameObject;
	}

	private int panelIndex = 0;
	public List<UnblockPanel> panelsList = new List<UnblockPanel>();

	/// <summary>
	/// This is static, so entries persist across popup instances and calls. This class only adds or
	/// overwrites keys and never removes them.
	/// </summary>
	public static Dictionary<string, string> blockedList = new Dictionary<string,string>();

	public static void CheckAndShowBlockedList(string[] profiles)
    {
        if (fetchBlockListResponseFailed)
        {
            fetchBlockListResponseFailed = false;
        }
        else
        {
            ChatScreen.instance.CancelInvoke("ResponseFailed");
            HideSpinner();
            if (instance == null)
            {
                // There is no instance yet, so the new object's Awake is relied on to assign
                // instance and screen before ShowList is called below.
                screen = Instantiate(ChatScreen.instance.manageBlockedListPrefab, GameController.data.chatCanvas.transform);
            }

            screen.SetActive(true);

            instance.ShowList(profiles);
            Track.TrackCounter("dialog", "", "", "blocked_list", "view", "", "", "", "");
        }
	}

    public static void ShowSpinner()
    {
        GameController.data.spinnerLoadingScreen.transform.SetParent(GameController.data.chatCanvas.transform);
        // Zero offsets stretch the spinner over its new parent, and HideSpinner repeats the same
        // reset.
        GameController.data.spinnerLoadingScreen.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        GameController.data.spinnerLoadingScreen.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GameController.data.spinnerLoadingScreen.GetComponent<RectTransform>().localScale = Vector3.one;
        GameController.data.spinnerLoadingScreen.transform.SetAsLastSibling();
        GameController.data.spinnerLoadingScreen.SetActive(true);

    }

    public static void HideSpinner()
    {
        GameController.data.spinnerLoadingScreen.transform.SetParent(GameController.data.letterTileCanvas.transform);
        GameController.data.spinnerLoadingScreen.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        GameController.data.spinnerLoadingScreen.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GameController.data.spinnerLoadingScreen.GetComponent<RectTransform>().localScale = Vector3.one;
        GameController.data.spinnerLoadingScreen.SetActive(false);
        GameController.data.spinnerLoadingScreen.transform.SetAsLastSibling();
    }

    public void ShowList(string[] profiles)
    {
        if(profiles != null)
        {
            for(int i = 0; i < profiles.Length; i++)
            {
                if (profiles[i] != "")
                {
                    // Each non-empty entry must contain a colon. The piece before it becomes the
                    // key and the piece after it the value, and a repeated key keeps the last
                    // value.
                    string[] blockArray = profiles[i].Split(':');
                    blockedList[blockArray[0]] = blockArray[1];
                }
            }
        }

        // Panels are only ever added. With 3 entries and 1 panel, 2 are created. With fewer
        // entries than panels the count is negative, the loop is skipped and the extra panels are
        // left untouched.
        int additionalPanelsCount = blockedList.Count - panelsList.Count;
        for (int i = 0; i < additionalPanelsCount; i++)
        {
            UnblockPanel panel = Instantiate(unblockPanelPrefab, container).GetComponent<UnblockPanel>();
            panelsList.Add(panel);
        }

        panelIndex = 0;

        foreach(KeyValuePair<string,string> item in blockedList)
        {
            // Dictionary order decides which panel shows which profile. If no stored profile is
            // found, a ProfileData built from the key alone is used instead.
            panelsList[panelIndex].Init(ProfileManager.GetProfileData(item.Key, true) ?? new ProfileData(item.Key));
            panelIndex++;
        }
    }

    public void CloseClicked()
    {
        Track.TrackCounter("dialog", "", "", "blocked_list", "close", "", "", "", "");
        // The popup is hidden rather than destroyed, so instance and its panels are reused next
        // time.
        screen.SetActive(false);
    }

}
