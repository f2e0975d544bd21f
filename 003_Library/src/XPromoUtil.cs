/*
 * Cross-promotion helpers for other games identified by integer ids. The string arrays in
 * QuestsWrapper.PSGAMES are read by index: index 0 is the Android package id used for the install
 * check and the store link, index 1 is the iOS install-check id, and index 2 is a fallback display
 * name. A game qualifies for promotion only when it is known, is not id 10, is not installed, and
 * its quest status is "1" or "0".
 */
using WellaLor;
using UnityEngine;

public class XpromoUtil
{
    private const int PLATFORM_ANDROID = 0;
    private const int PLATFORM_IOS = 1;
    private const int GAME_NAME_INDEX = 2;
    private const string QUEST_STATUS_ONE = "1";
    private const string QUEST_STATUS_ZERO = "0";

    /// <summary>
    /// Returns false for unknown ids and for any platform value other than the two constants.
    /// </summary>
    public static bool IsGameInstalled(int gameId)
    {
        var isGameInstalled = false;
        if (QuestsWrapper.PSGAMES.ContainsKey(gameId))
        {
            var platform = PSUtil.GetPlatform();
            if(platform == PLATFORM_ANDROID)
                isGameInstalled = Util.IsAppInstalled(QuestsWrapper.PSGAMES[gameId][0]);
            else if(platform == PLATFORM_IOS)
                isGameInstalled = Util.IsAppInstalled(QuestsWrapper.PSGAMES[gameId][1]);
        }
        return isGameInstalled;
    }

    public static bool IsGameEligibleForXpromo(int gameId, string questId)
    {
        if (gameId == 10 || !QuestsWrapper.PSGAMES.ContainsKey(gameId))
        {
            return false;
        }

        if (IsGameInstalled(gameId))
        {
            return false;
        }
        
        // Any other status, including null, makes the game ineligible.
        var questStatus = QuestsWrapper.GetStatusOfQuest(questId);
        if (questStatus == QUEST_STATUS_ONE || questStatus == QUEST_STATUS_ZERO)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// On iOS the store id comes from GAME_APP_STORE_ID rather than PSGAMES. Nothing happens when
    /// the id is missing from the current platform's map, or on any other platform.
    /// </summary>
    public static void RedirectToStore(int gameId, PSConstants.SKADNETWORK_CAMPAIGNS source)
    {
        var platform = PSUtil.GetPlatform();
        if (platform == PLATFORM_IOS && QuestsWrapper.GAME_APP_STORE_ID.ContainsKey(gameId))
        {
            var storeId = QuestsWrapper.GAME_APP_STORE_ID[gameId];
            // A false return from the SKAdNetwork redirect falls back to opening the App Store page
            // of the iOS store id.
            if(PSPNSkAdNetwork.RedirectToStore(storeId,source) == false)
                UnityEngine.Application.OpenURL("https://apps.apple.com/app/id"+storeId);
        }
        else if (platform == PLATFORM_ANDROID && QuestsWrapper.PSGAMES.ContainsKey(gameId))
        {
            UnityEngine.Application.OpenURL("market://details?id=" + QuestsWrapper.PSGAMES[gameId][0]);
        }
    }

    /// <summary>
    /// A name in Library.Strings takes precedence over the array's name entry. An empty string is
    /// returned when neither source knows the id.
    /// </summary>
    public static string GetPsGameName(int gameId)
    {
        if (Library.Strings.PSGAMESNAMES.ContainsKey(gameId))
        {
            return Library.Strings.PSGAMESNAMES[gameId];
        }
        if (QuestsWrapper.PSGAMES.ContainsKey(gameId))
        {
            return QuestsWrapper.PSGAMES[gameId][GAME_NAME_INDEX];
        }
        return string.Empty;
    }
    
    public static void PostXpromoRewardGranted()
    {
        PspnW2eQuestDataManager.ResetXpromoDataForNewVariant();
    }
}
