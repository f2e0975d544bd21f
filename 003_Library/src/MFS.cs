/*
 * Drives a friend-invite selection screen. Each friend row's checkbox toggles that friend in a
 * checked dictionary, a select-all box ticks or clears every row in shownFriendList, and the send
 * button is enabled only while something is checked. SendButtonClicked copies the checked friends
 * into inviteList and passes them to FaceBookInitializer.SendCustomInvite. RefreshList then
 * removes and destroys the rows of the friends that were checked. Awake sets the static instance
 * and creates the collections, and the click handlers depend on those collections. Show and Hide
 * only toggle the screen object, and enabling it also registers it with AdNetwork for a banner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MFS : MonoBehaviour
{
    public static MFS instance;
    GameObject screen;
    public GameObject content;
    public GameObject inviteFriendPrefab;
    public GameObject messageOption;
    public GameObject selectAllTick;
    public GameObject selectAllCheckBox;
    public Text sendButtonText;
    public Button sendButton;
    public const int MAX_COUNT = 50;
    /// <summary>
    /// Row total that the select-all box compares against; RefreshList lowers it by one for each
    /// row it removes.
    /// </summary>
    int count = 0;
    /// <summary>
    /// Rows on screen as friend/panel pairs; select-all walks this list.
    /// </summary>
    List<KeyValuePair<Friend, GameObject>> shownFriendList;
    /// <summary>
    /// Friends currently ticked, mapped to their row panels; keying by friend keeps each friend in
    /// the dictionary at most once.
    /// </summary>
    Dictionary<Friend, GameObject> checkedFriendList;
    public List<Friend> inviteList;

    void Awake()
    {
        instance = this;
        screen = gameObject;
        shownFriendList = new List<KeyValuePair<Friend,GameObject>>();
        checkedFriendList = new Dictionary<Friend, GameObject>();
        inviteList = new List<Friend>();
    }

    void OnEnable()
    {
        AdNetwork.curActiveScreen = screen;
        AdNetwork.instance.CheckAndShowBannerAd(13);
    }
    public void Show()
    {
        screen.SetActive(true);
    }

    public void Hide()
    {
        screen.SetActive(false);
    }

    public void Back()
    {
        Debug.Log("BAck button clicked from MFS");
        SoundController.data.playTap();
        Track.TrackCounter("invite", "back", "", "", "", "", "", "", "");
        Hide();
        Util.CurScreen = 7;
    }

    public void PostShow()
    {
        Track.TrackCounter("invite", "view", "", "", "", "", "", "", "");
    }

    public void SetScreenOffSet()
    {
        // With banner ads on, the screen's top edge is inset by 150 units; otherwise the screen
        // fills its anchors exactly.
        if (Experiments.AdsBanner == 0)
        {
            screen.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            screen.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

        }
        else
        {
            screen.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            screen.GetComponent<RectTransform>().offsetMax = new Vector2(0, -150);
        }
    }

    public void CheckBoxClicked(Friend obj, GameObject panel)
    {
        // A row panel must hold the checkbox image as child 0, with the tick mark as that child's
        // child 0; the tick's active state is the row's checked state.
        GameObject tickmark = panel.transform.GetChild(0).GetChild(0).gameObject;
        GameObject checkbox = panel.transform.GetChild(0).gameObject;
        if (!tickmark.activeSelf)
        {
            tickmark.SetActive(true);
            checkbox.GetComponent<Image>().color = Constants.COLOR_MFS_TICK_GREEN;
            if (!checkedFriendList.ContainsKey(obj))
            {
                checkedFriendList.Add(obj, panel);
            }
        }
        else
        {
            tickmark.SetActive(false);
            checkbox.GetComponent<Image>().color = Constants.COLOR_CHECKBOX_DISABLED;
            if (checkedFriendList.ContainsKey(obj))
            {
                checkedFriendList.Remove(obj);
            }
        }

        // The select-all box shows ticked only when the checked count equals count, e.g. 3 of 3
        // rows ticked; unticking one row turns it off again.
        if (checkedFriendList.Keys.Count == count)
        {
            selectAllTick.SetActive(true);
            selectAllCheckBox.GetComponent<Image>().color = Constants.COLOR_MFS_TICK_GREEN;
        }
        else
        {
            selectAllTick.SetActive(false);
            selectAllCheckBox.GetComponent<Image>().color = Constants.COLOR_CHECKBOX_DISABLED;
        }
        CheckSendButton();
    }

    /// <summary>
    /// Turns the Button component on only while at least one friend is checked.
    /// </summary>
    void CheckSendButton()
    {
        if (checkedFriendList.Count > 0)
        {
            sendButton.enabled = true;
        }
        else
        {
            sendButton.enabled = false;
        }
    }

    public void SelectAllCheckBoxClicked()
    {
        Debug.Log("tempfrinend list count is: " + shownFriendList.Count);
        // The select-all tick decides the direction: if ticked, every shown row is cleared,
        // otherwise every shown row is ticked; each row's tick and colour are set here directly
        // rather than through CheckBoxClicked.
        if (selectAllTick.activeSelf)
        {
            selectAllTick.SetActive(false);
            int i = 0;
            selectAllCheckBox.GetComponent<Image>().color = Constants.COLOR_CHECKBOX_DISABLED;
            foreach (KeyValuePair<Friend, GameObject> obj in shownFriendList)
            {
                GameObject tickmark = obj.Value.transform.GetChild(0).GetChild(0).gameObject;
                GameObject checkbox = obj.Value.transform.GetChild(0).gameObject;
                tickmark.SetActive(false);
                checkbox.GetComponent<Image>().color = Constants.COLOR_CHECKBOX_DISABLED;
                if (checkedFriendList.ContainsKey(obj.Key))
                {
                    checkedFriendList.Remove(obj.Key);
                }
                i++;
                Debug.Log("Value of count is:" + i);
            }
        }
        else
        {
            selectAllTick.SetActive(true);
            selectAllCheckBox.GetComponent<Image>().color = Constants.COLOR_MFS_TICK_GREEN;
            foreach (KeyValuePair<Friend, GameObject> obj in shownFriendList)
            {
                if (!checkedFriendList.ContainsKey(obj.Key))
                {
                    checkedFriendList.Add(obj.Key, obj.Value);
                }
                obj.Value.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                obj.Value.transform.GetChild(0).GetComponent<Image>().color = Constants.COLOR_MFS_TICK_GREEN;
            }
        }
        CheckSendButton();
    }

    public void SendButtonClicked()
    {
        // Snapshot of the checked friends at click time, so later changes to the dictionary leave
        // this list as it is.
        inviteList = checkedFriendList.Keys.ToList();
        Debug.Log("invite list count is: " + inviteList.Count);
        string text = "send";
        // The tracked label becomes send_more only when the button caption reads exactly Send
        // More.
        if (instance.sendButtonText.text == "Send More")
        {
            text = "send_more";
        }
        Track.TrackCounter("request", "non_app", "", text, "click", inviteList.Count.ToString(), "", "", "");
        FaceBookInitializer.instance.SendCustomInvite(inviteList);
    }

    public void RefreshList()
    {
        // The dictionary is only read inside this loop and cleared after it, because changing a
        // Dictionary while enumerating it throws.
        foreach (KeyValuePair<Friend, GameObject> obj in checkedFriendList)
        {
            count--;
            // Drops the shown-list pair equal to this friend and panel before the panel itself is
            // destroyed.
            shownFriendList.Remove(obj);
            Destroy(obj.Value);
        }
        checkedFriendList.Clear();
    }
}
