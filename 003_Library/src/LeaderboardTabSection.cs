using UnityEngine;

public class LeaderboardTabSection : MonoBehaviour
{
    public delegate void OnTabClicked(params object[] args);

    public static OnTabClicked onTabClicked;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private GameObject friendsTab;
    [SerializeField]
    private GameObject generalTab;
    /// <summary>
    /// Call this to let all the TABs know that a TAB is clicked
    /// </summary>
    /// <param name="args"> can be sent anything, the first enum that is sent as part of arguments will be picked</param>
    public static void RaiseOnTabClicked(params object[] args)
    {
        onTabClicked?.Invoke(args);
    }

    private void Awake()
    {
        LeaderboardScreen.onLeaderboardScreenInitialised += Init;
        // Each section listens to both the screen's init event and tab clicks, and unsubscribes in
        // OnDestroy so the static delegate never holds destroyed sections.
        onTabClicked += Init;
    }

    private void Init(params object[] args)
    {
        // With no TAB_STATE among the arguments, the general tab is the one shown, so a raise with
        // no arguments selects general.
        LeaderboardScreen.TAB_STATE tab = LeaderboardScreen.TAB_STATE.GENERAL;

        // see if any of the arguments being sent is the TAB_STATE enum
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] is LeaderboardScreen.TAB_STATE)
            {
                tab = (LeaderboardScreen.TAB_STATE)args[i];
                break;
            }
        }

        // Exactly one of the two tabs is enabled at a time; anything other than FRIENDS counts as
        // general.
        bool isFriendsTabEnabled = tab == LeaderboardScreen.TAB_STATE.FRIENDS;

        generalTab.GetComponent<LeaderboardTab>().Init(!isFriendsTabEnabled);
        friendsTab.GetComponent<LeaderboardTab>().Init(isFriendsTabEnabled);
    }

    private void OnDestroy()
    {
        LeaderboardScreen.onLeaderboardScreenInitialised -= Init;
        onTabClicked -= Init;
    }
}
