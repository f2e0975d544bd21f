/*
 * One leaderboard tab button. Init colours its title yellow when active, recording its tab as the
 * one to reopen, or faded white otherwise. A click plays a tap, logs the tab and raises the
 * tab-section event with this tab's state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeaderboardTab : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField] private bool state;
    [SerializeField] private Image image;
    [SerializeField] private Button button;
    [SerializeField] private LeaderboardScreen.TAB_STATE tabState;
    [SerializeField] private TMP_Text title;

    readonly Color32 YELLOW_COLOR_ACTIVE = new Color32(255, 240, 0, 255);
    readonly Color32 WHITE_COLOR_INACTIVE = new Color32(255, 255, 255, 100);

    void Awake()
    {
        button.onClick.AddListener(TabClicked);
    }

    public void Init(Boolean currState=false)
    {
        state = currState;
        if (state)
        {
            title.color = YELLOW_COLOR_ACTIVE;
            LeaderboardScreen.prevOpenTabState = tabState;
        }
        else
        {
            title.color = WHITE_COLOR_INACTIVE;
        }
        // A non-timer alert, such as the moves-to-unlock message, stops the tab image from taking
        // raycasts.
        if (LeaderboardScreen.showAlertBox && !LeaderboardScreen._showTimerAlert) {
            image.raycastTarget = false;
        }
    }

    public void TabClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "leaderboard", tabState.ToString().ToLower());
        LeaderboardTabSection.RaiseOnTabClicked(new object[] { tabState });
    }
}
