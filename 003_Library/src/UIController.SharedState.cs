/*
 * Holds static state on UIController shared by every instance and every other part of the partial
 * class. It includes game-sync start times and progress flags, a player list, app visibility, how
 * the install arrived and notification blocking. Because these are static, their values persist
 * while the app runs and are not reset when a UIController is created or destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Library;
using WELREREN;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IDC = IngameDebugConsole;
using WellaLor;
using TMPro;

public partial class UIController : MonoBehaviour {
    public delegate void callback ();

    public delegate void ShowQuestDescPopup (WeeklyQuest currentQuest, bool fromPanel = false);

    public delegate void ShowQuestCompletePopup ();

    /// <summary>
    /// Both start times begin at -1 before any sync records a time.
    /// </summary>
    public static long openGameSyncStart = -1;
    public static long compGameSyncStart = -1;
    public static bool openGameSyncInProgress = false;
    public static bool compGameSyncInProgress = false;
    public static bool saveForLocalGames = false;
    public static bool saveForCompletedGames = false;

    public static List<PlayerInfo> flList = new List<PlayerInfo>();
    public static bool appVisible = false;
    public static bool isFbInviteInstall = false;
    public static bool isDLinkInviteInstall = false;
    public static bool isDefaultDLinkInstall = false;
    public static bool isQuestCenterInviteInstall = false;
    public static bool isOldUser = false;

    /// <summary>
    /// Starts false and is private to UIController.
    /// </summary>
    static bool InitializedBottomPanelOnce = false;

    private static List<MultiPlayerGame> gamesExpired = new List<MultiPlayerGame>();

    /// <summary>
    /// A public switch that any caller can set.
    /// </summary>
    public static bool BlockInPlayNotif = false;

    public static bool shuffleBestMatchList = false;
}
