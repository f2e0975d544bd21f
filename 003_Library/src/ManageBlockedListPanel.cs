/*
 * Builds the blocked-players list as one row per blocked refId that has profile data, and decides
 * where the back action leads. Initialize takes an operation code and an optional ProfileData,
 * fills the list, and then defers to the base screen; the stored code later picks the back
 * behavior. The view and close tracking events carry the profile's refId, or else the current
 * game's opponent, and are not sent when neither exists.
 */
using System.Collections;
using System.Collections.Generic;
using WellaLor;
using UnityEngine;

/// <summary>
/// This class controls logic for the Blocked list panel.
/// </summary>
public class ManageBlockedListPanel : TweenedScreen
{
    public static ManageBlockedListPanel instance;

    [Space]
    [Header("PUBLIC GAMEOBEJECT REFERENCES")]
    public Transform panelContainer;

    [Space]
    [Header("PREFAB REFERENCES")]
    public GameObject unblockPrefab;

    int operationPerformed;

    GameObject screen;
    public GameObject Screen { get { return screen; } }

    ProfileData _data;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // parameters[0] must be an int and parameters[1] a ProfileData. With only one parameter,
        // _data keeps any value from an earlier call.
        if (parameters.Length > 1)
        {
            _data = (ProfileData)parameters[1];
            operationPerformed = (int)parameters[0];
        }
        else if (parameters.Length > 0)
        {
            operationPerformed = (int)parameters[0];
        }
        ShowBlockedPlayersList();

        return base.Initialize(parameters);
    }

    public bool fromChat{ get; set; }

    private void Awake()
    {
        instance = this;
        screen = gameObject;
    }

    void OnEnable()
    {
        SendTracking("view");
    }

    void ShowBlockedPlayersList()
    {
        int len = Game.BlockedRefids.Count;
        if (len > 0)
        {
            ProfileData profileData = null;
            GameObject go = null;

            foreach(string refId in Game.BlockedRefids)
            {
                profileData = ProfileManager.GetProfileData(refId);
                // Counting down marks the last refId in the collection: with three blocked refIds,
                // len becomes 2, 1 and then 0, so only the third row gets true. If that last refId
                // has no profile, no row gets true.
                len--;
                if (profileData == null)
                {
                    continue;
                }
                
                go = Instantiate(unblockPrefab, panelContainer);
                go.transform.SetAsLastSibling();
                go.SetActive(true);
                go.GetComponent<UnblockPanel>().Init(profileData, len == 0);
            }
            Track.TrackCounter("dialog", "","","blocked_list","view");
        }
    }

    public void BackButtonClicked()
    {
        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        SendTracking("close");
        if(GameController.data == null)
        {
            base.HardwareBackButtonPressed();
            return;
        }

        // Only codes 0, 1 and 4 are handled; any other code, including 2 or 3, runs the base back
        // handling and then raises an exception. Cases 0 and 1 do not call the base handler.
        switch (operationPerformed)
        {
            case 0:
                if(_data != null)
                {
                    GameController.data.ShowChatOptionsPanel(false);
                }
                break;
            case 1:
                PSScreenManager._instance.ShowHomeScreen();
                break;
            case 4:
                base.HardwareBackButtonPressed();
                if(fromChat && GameController.data.CurrentGame!= null && !Game.IsChatBlocked)
                {
                    // Reopening chat waits until the end of the frame, after the base back
                    // handling above has run, and the coroutine is started through PSScreenManager
                    // rather than this component.
                    PSScreenManager.StartSmCoroutine(ShowChatScreen());
                }
                break;
            default:
                base.HardwareBackButtonPressed();
                PSUtil.ThrowException("Wrong operation passed");
                break;
        }
        
    }

    IEnumerator ShowChatScreen()
    {
        yield return new WaitForEndOfFrame();
        PSScreenManager.ShowPopupImmediate<ChatScreen>(GameController.data.CurrentGame);
    }

    void SendTracking(string track_f = "")
    {
        if (_data != null)
        {
            Track.TrackCounter("dialog", "", "", "blocked_list", track_f, "", _data.RefId);
        }
        else
        {
            if (GameController.currentGame != null)
            {
                Track.TrackCounter("dialog", "", "", "blocked_list", track_f, "", GameController.currentGame.GetOpponentRefId());
            }
        }
    }
}
