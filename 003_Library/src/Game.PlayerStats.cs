/*
 * Tracks per-player statistics held in shared static fields of the partial Game class. These cover
 * weekly move and point histories, per-day V2 totals, experience and level progress, rolling
 * average word and game scores, bonus-square usage, leaderboard score and boosters, and the block,
 * mute and chat lists used by quests. The weekly methods tag each entry with a week key derived
 * from ServerTime, so ServerTime must already hold Unix seconds before they run. Some methods set
 * dirtyBit after changing stored state, and some send server requests or tracking events.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using Library;
using UnityEngine;
using System.Security.AccessControl;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using UnityEngine.Playables;
using com.adjust.sdk;
using UnityEngine.SceneManagement;
using Random = System.Random;
using UnityEngine.Networking;

public static partial class Game
{


      /// <summary>
      /// Loads the current week's move and point counts from the stored history strings into
      /// currentWeeklyTotalMovesPlayed and currentWeeklyTotalPointsScored. When the newest stored
      /// week is not the current week, it opens a new zeroed entry. Only the moves string's key
      /// decides the week match, and the points string is read at the same index, so both strings
      /// must stay aligned entry for entry.
      /// </summary>
      public static void SetCurrentWeekStats()
    {
        // ServerTime is read as seconds since the Unix epoch. Util.GetCurWeekMondayTimestamp then
        // gives the key that every history entry is compared against.
        System.DateTime currentServerTime = new System.DateTime(1970, 1, 1, 0, 0, 0).AddSeconds((double)ServerTime);
        long WeekTimestamp = Util.GetCurWeekMondayTimestamp(currentServerTime);
        
        // If either string is empty, InitializeWeeklyStats handles both with this week's key, and
        // nothing is parsed.
        if (weeklyTotalPointsScored == "" || weeklyTotalMovesPlayed == "")
        {
            InitializeWeeklyStats(WeekTimestamp);
        }
        else
        {
            // History format, newest first: 'weekKey:count$weekKey:count...'. For example,
            // 'N:12$P:30' holds 12 for week N at index 0 and 30 for the older week P.
            List<string> weeklyTotalMovesList = weeklyTotalMovesPlayed.Split('$').ToList();
            List<string> weeklyTotalPointsList = weeklyTotalPointsScored.Split('$').ToList();
            // Only the first entry's key is parsed; older entries are never checked here.
            long movesTimestamp = Convert.ToInt64(weeklyTotalMovesList[0].Split(':')[0]);

            // Same week: the stored counts are copied into the in-memory totals and the strings
            // are left unchanged.
            if( movesTimestamp == WeekTimestamp)
            {
                int currentMovesPlayed = Convert.ToInt32(weeklyTotalMovesList[0].Split(':')[1]);
                int currentPointsScored = Convert.ToInt32(weeklyTotalPointsList[0].Split(':')[1]);

                currentWeeklyTotalMovesPlayed = currentMovesPlayed;
                currentWeeklyTotalPointsScored = currentPointsScored;
            }
            else
            {
                // New week: both totals are zeroed and a 'key:0' entry is prepended to each
                // string.
                currentWeeklyTotalMovesPlayed = 0;
                currentWeeklyTotalPointsScored = 0;
                // With fewer than five entries, prepending leaves at most five, so plain
                // concatenation is enough. Example: 'A:7$B:3' becomes 'N:0$A:7$B:3'.
                if (weeklyTotalMovesList.Count < 5)
                {
                    weeklyTotalMovesPlayed = WeekTimestamp.ToString()+":"+currentWeeklyTotalMovesPlayed.ToString()+"$"+weeklyTotalMovesPlayed;
                    weeklyTotalPointsScored = WeekTimestamp.ToString() + ":" + currentWeeklyTotalPointsScored.ToString() + "$" + weeklyTotalPointsScored;
                }
                else
                {
                    // With five or more entries, the new one is inserted at the front and only the
                    // first five are kept, so the oldest falls off.
                    weeklyTotalMovesList.Insert(0, WeekTimestamp.ToString() + ":" + currentWeeklyTotalMovesPlayed.ToString());
                    weeklyTotalPointsList.Insert(0, WeekTimestamp.ToString() + ":" + currentWeeklyTotalPointsScored.ToString());

                    int it = 0;
                    string moves = "";
                    string scores = "";
                    // The list holds at least six items here, so indexes 0 to 4 are in range. They
                    // are joined with '$' between items and no trailing separator.
                    while (it < 5)
                    {
                        moves += weeklyTotalMovesList[it];
                        scores += weeklyTotalPointsList[it];
                        if (it < 4)
                        {
                            moves += "$";
                            scores += "$";
                        }
                        it++;
                    }
                    weeklyTotalMovesPlayed = moves;
                    weeklyTotalPointsScored = scores;
                }
            }   
        }

    }


    /// <summary>
    /// Adds one move and turnScore points to the current week and writes the result back into both
    /// history strings. A new week entry is opened when the week has changed since the last update,
    /// and both strings are trimmed to five entries.
    /// </summary>
    public static void UpdateWeeklyWordsFormedAndPointsScored(int turnScore)
    {
        System.DateTime currentServerTime = new System.DateTime(1970, 1, 1, 0, 0, 0).AddSeconds((double)ServerTime);
        long WeekTimestamp = Util.GetCurWeekMondayTimestamp(currentServerTime);
        // Unlike SetCurrentWeekStats, parsing continues after initialization.
        // InitializeWeeklyStats must therefore leave both strings non-empty, with a parsable
        // 'key:count' first entry.
        if(weeklyTotalPointsScored == "" || weeklyTotalMovesPlayed == "")
        {
            InitializeWeeklyStats(WeekTimestamp);
        }

        List<string> weeklyTotalMovesList = weeklyTotalMovesPlayed.Split('$').ToList();
        List<string> weeklyTotalPointsList = weeklyTotalPointsScored.Split('$').ToList();
        long movesTimestamp = Convert.ToInt64(weeklyTotalMovesList[0].Split(':')[0]);

        // Same week: the counts grow in place. Example: moves 'N:4' and points 'N:60' with
        // turnScore 15 become 'N:5' and 'N:75'.
        if (movesTimestamp == WeekTimestamp)
        {
            CurrentWeeklyTotalMovesPlayed++;
            CurrentWeeklyTotalPointsScored += turnScore;
            //Adding timestamp incase it got changed on app open
            weeklyTotalMovesList[0] = WeekTimestamp.ToString() + ":" + currentWeeklyTotalMovesPlayed.ToString();
            weeklyTotalPointsList[0] = WeekTimestamp.ToString() + ":" + currentWeeklyTotalPointsScored.ToString();
        }
        else
        {
            // Week changed: the new week starts at one move and this turn's score, and older
            // entries shift back by one.
            CurrentWeeklyTotalMovesPlayed = 1;
            CurrentWeeklyTotalPointsScored = turnScore;
            //Resetting local preference stats
            weeklyTotalMovesList.Insert(0, WeekTimestamp.ToString() + ":" + currentWeeklyTotalMovesPlayed.ToString());
            weeklyTotalPointsList.Insert(0, WeekTimestamp.ToString() + ":" + currentWeeklyTotalPointsScored.ToString());
        }
        
        // Rejoins at most the first five entries, which trims the oldest when the insert made six.
        // The separator test puts '$' only between items, and the moves list's count bounds both
        // lists.
        string moves = "";
        string scores = "";
        for (int i = 0; i < weeklyTotalMovesList.Count && i<5; i++)
        {
            moves += weeklyTotalMovesList[i];
            scores += weeklyTotalPointsList[i];
            if (i < weeklyTotalMovesList.Count-1 && i<4)
            {
                moves += "$";
                scores += "$";
            }
        }
        weeklyTotalMovesPlayed = moves;
        weeklyTotalPointsScored = scores;

    }
    
    /// <summary>
    /// Returns the move count of the most recent week before the current one. When the newest entry
    /// is the current week, that count sits at index 1. When the newest entry is older, the current
    /// week has no entry yet, so index 0 is returned even if that week is more than one week back.
    /// </summary>
    public static int GetPreviousWeekMovesPlayed()
    {
        // An empty history means there is no previous week to report.
        if (weeklyTotalMovesPlayed == "")
            return 0;

        System.DateTime currentServerTime = new System.DateTime(1970, 1, 1, 0, 0, 0).AddSeconds((double)ServerTime);
        long WeekTimestamp = Util.GetCurWeekMondayTimestamp(currentServerTime);

        List<string> weeklyTotalMovesList = weeklyTotalMovesPlayed.Split('$').ToList();
        long movesTimestamp = Convert.ToInt64(weeklyTotalMovesList[0].Split(':')[0]);
        // Only the current week is recorded, so nothing precedes it.
        if(weeklyTotalMovesList.Count == 1 && movesTimestamp == WeekTimestamp)
        {
            //Player has no scores for the previous week
            return 0;
        }
        if (movesTimestamp == WeekTimestamp)
        {
            return Convert.ToInt32(weeklyTotalMovesList[1].Split(':')[1]);
        }
        return Convert.ToInt32(weeklyTotalMovesList[0].Split(':')[1]);

    }

    /// <summary>
    /// Same logic as GetPreviousWeekMovesPlayed, applied to the points string with that string's
    /// own first key.
    /// </summary>
    public static int GetPreviousWeekPointsScored()
    {
        if (weeklyTotalPointsScored == "")
            return 0;

        System.DateTime currentServerTime = new System.DateTime(1970, 1, 1, 0, 0, 0).AddSeconds((double)ServerTime);
        long WeekTimestamp = Util.GetCurWeekMondayTimestamp(currentServerTime);

        List<string> weeklyTotalPointsList = weeklyTotalPointsScored.Split('$').ToList();
        long pointsTimestamp = Convert.ToInt64(weeklyTotalPointsList[0].Split(':')[0]);

        if (weeklyTotalPointsList.Count == 1 && pointsTimestamp == WeekTimestamp)
        {
            //Player has no scores for the previous week
            return 0;
        }
        if (pointsTimestamp == WeekTimestamp)
        {
            return Convert.ToInt32(weeklyTotalPointsList[1].Split(':')[1]);
        }
        return Convert.ToInt32(weeklyTotalPointsList[0].Split(':')[1]);
    }

    /// <summary>
    /// Tests whether refId is in a ':'-joined list, choosing the quest list or the quest-center
    /// list by fromQuestCenter. Entries are stored with a trailing ':', and Split then Contains
    /// matches whole entries only, so 'ab' does not match a stored 'abc:'.
    /// </summary>
    public static bool DidChatWithUserThisWeek(string refId,bool fromQuestCenter = false)
    {
        string[] refids;
        if (fromQuestCenter == false)
        {
            refids = chattedUsersForQuest.Split(':');
        }
        else
        {
            refids = chattedUsersForQuestCenter.Split(':');
        }
        
        if (refids.Contains(refId))
            return true;

        return false;
    }

    /// <summary>
    /// Records a first chat with refid for the quest center. The 'startChats' quest advances once
    /// per distinct refid until ResetChatUserForQuestCenter clears the list.
    /// </summary>
    public static void UpdateChatUsersForQuestCenter(string refid)
    {
        if (DidChatWithUserThisWeek(refid,true))
        {
            return;
        }

        ChatStartedWithUserForWeek(refid, true);
        // The refid is stored before progress is added, so a repeat call for the same user returns
        // early above and never counts twice.
        Quests.IncrementProgressOfQuestType("startChats");
        
    }

    /// <summary>
    /// Clearing this string lets every user count again for the quest center; the separate quest
    /// list is untouched.
    /// </summary>
    public static void ResetChatUserForQuestCenter()
    {
        chattedUsersForQuestCenter = "";
    }

    /// <summary>
    /// Appends refId plus ':' with no duplicate check. UpdateChatUsersForQuestCenter calls
    /// DidChatWithUserThisWeek before this.
    /// </summary>
    public static void ChatStartedWithUserForWeek(string refId,bool fromQuestCenter = false)
    {
        if (fromQuestCenter == false)
        {
            chattedUsersForQuest += refId + ":";
        }
        else
        {
            chattedUsersForQuestCenter += refId + ":";
        }
        
    }

    /// <summary>
    /// Updates the local blocked list first, then notifies the game server. Users that
    /// FriendsDataManager.CheckIfFriendMultiBot reports stop after the local change. The block flag
    /// is sent as the string 'True' or 'False' from bool.ToString.
    /// </summary>
    public static void BlockOrUnblockUser(string oppRefid,bool block)
    {
        if (block)
        {
            AddBlockedRefid(oppRefid);
        }
        else
        {
            RemoveBlockedRefid(oppRefid);
        }

        if (FriendsDataManager.CheckIfFriendMultiBot(oppRefid))
            return;

        JSONObject msgfields = new JSONObject();
        // The object returned by GetUserInfo replaces msgfields, so the fields added next go onto
        // that returned object.
        msgfields = UserWrapper.GetUserInfo(msgfields);
        msgfields.AddField("selfrefid", UserWrapper.SyncId);
        msgfields.AddField("opprefid", oppRefid);
        msgfields.AddField("block", block.ToString());
        JSONObject obj = new JSONObject();
        // The payload is nested under 'd', next to the 'c' and 'a' strings that name the target.
        obj.AddField("d", msgfields);
        obj.AddField("c", "game");
        obj.AddField("a", "blockOrUnblockUser");
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, obj, false, null, true);
    }

    /// <summary>
    /// True when refid appears in blockedRefids or in blockedByRefids. IsUserBlocked checks only
    /// blockedRefids.
    /// </summary>
    public static bool BlockUserSurfacing(string refid)
    {
        if (blockedRefids.Contains(refid) || blockedByRefids.Contains(refid))
            return true;

        return false;
    }

    public static bool IsUserBlocked(string refid)
    {
        if (blockedRefids.Contains(refid))
            return true;

        return false;
    }

    /// <summary>
    /// Awards experience for one action and moves up a level when progress reaches NextLevelTarget.
    /// The base award depends on xpType. For a finished match it also depends on which side the
    /// player is on and on the GameStatus code. Against the '%BOT%' opponent the award is scaled by
    /// 0.25 and rounded up, so a 1 XP move still gives 1 and a 10 XP match gives 3.
    /// </summary>
    public static void UpdatePlayerLevelParameters(int xpType, MultiPlayerGame mpGame)
    {
        int xpForCompletedAction = 0;
        float xpEarned = 0f;
        float botFactor = 1f;

        // An opponent id equal to the literal '%BOT%' cuts every award to a quarter before the
        // rounding up.
        if (mpGame.GetOpponentRefId() == "%BOT%")
        {
            botFactor = 0.25f;
        }
    
        switch (xpType)
        {
            case (int)XP_EARN_TYPE.ROBOT_PLAY_MOVE:
                xpEarned = 1f;
                break;
            case (int)XP_EARN_TYPE.HUMAN_PLAY_MOVE:
                xpEarned = 2f;
                break;
            case (int)XP_EARN_TYPE.WORD2EARN_MOVE:
                xpEarned = 2f;
                break;
            case (int)XP_EARN_TYPE.MATCH_COMPLETED:
                // Status 1 as Player1, or status 2 as Player2, pays 10; the mirrored pairing pays
                // 5. && binds tighter than ||, so each clause pairs one player id with one status.
                if (mpGame.Player1RefId == UserWrapper.SyncId && mpGame.GameStatus == 1 || mpGame.Player2RefId == UserWrapper.SyncId && mpGame.GameStatus == 2)
                {
                    xpEarned = 10f;
                }
                else if (mpGame.Player1RefId == UserWrapper.SyncId && mpGame.GameStatus == 2 || mpGame.Player2RefId == UserWrapper.SyncId && mpGame.GameStatus == 1)
                {
                    xpEarned = 5f;
                }
                else if (mpGame.GameStatus == 4)
                {
                    // Status 4 pays 5 whichever side the player is on.
                    xpEarned = 5f;
                }
                else
                {
                    // Every other status is graded by how much of the original letter bag was
                    // played.
                    int usedTiles = mpGame.GetTotalTilesUsedInMpGame();
                    //Should be getting the original letter bag count as few tiles get dumped at the end 
                    int totalTiles = mpGame.GetOriginalLetterBagCount();
                    // The division runs on integers before the float conversion, so the percentage
                    // is a whole number. Example: 61 of 104 tiles gives 6100 / 104 = 58, which
                    // lands in the over-50 band.
                    float percentTileUsedUp = (100 * usedTiles) / totalTiles;

                    // Status -4 as Player1, or -3 as Player2, pays by band: over 75 percent gives
                    // 6, over 50 gives 5, over 20 gives 4, and anything else gives 2.
                    if ((mpGame.Player1RefId == UserWrapper.SyncId && mpGame.GameStatus == -4) || (mpGame.Player2RefId == UserWrapper.SyncId && mpGame.GameStatus == -3))
                    {
                        if (percentTileUsedUp > 75)
                        {
                            xpEarned = 6f;
                        }
                        else if (percentTileUsedUp > 50)
                        {
                            xpEarned = 5f;
                        }
                        else if (percentTileUsedUp > 20)
                        {
                            xpEarned = 4f;
                        }
                        else
                        {
                            xpEarned = 2f;
                        }
                    }

                    // The mirrored -3/-4 pairing pays 2 only past half the bag; otherwise the
                    // award stays 0.
                    if ((mpGame.Player1RefId == UserWrapper.SyncId && mpGame.GameStatus == -3) || (mpGame.Player2RefId == UserWrapper.SyncId && mpGame.GameStatus == -4))
                    {
                        if (percentTileUsedUp > 50)
                        {
                            xpEarned = 2f;
                        }
                    }

                    // Status -6 as Player1, or -5 as Player2, pays 2 past 20 percent. Any other
                    // combination leaves the award at 0.
                    if ((mpGame.Player1RefId == UserWrapper.SyncId && mpGame.GameStatus == -6) || (mpGame.Player2RefId == UserWrapper.SyncId && mpGame.GameStatus == -5))
                    {
                        if (percentTileUsedUp > 20)
                        {
                            xpEarned = 2f;
                        }
                    }
                }

                break;
            default:
                xpEarned = 0f;
                break;
        }

        // Takes the ceiling of the scaled award; a zero award stays zero.
        xpForCompletedAction = (int)Math.Ceiling(xpEarned * botFactor);

        CurrentLevelProgress += xpForCompletedAction;

        // At most one level-up happens per call, and the excess carries over. Example: progress 48
        // plus 5 against a target of 50 raises the level by one and leaves progress 3.
        // nextLevelTarget is zeroed only after the subtraction that still needs the old target.
        if(currentLevelProgress >= NextLevelTarget)
        {
            CurrentLevel += 1;
            CurrentLevelProgress -= NextLevelTarget;
            nextLevelTarget = 0;
        }




        // Reports the resulting level and progress along with the XP just granted.
        Track.TrackCounter("xp", "", "", CurrentLevel.ToString(), CurrentLevelProgress.ToString(), xpForCompletedAction.ToString(), "", "", "");
    }

    public static void IncrementMsgCenterTokensEarned()
    {
        MessageCenterTokensEarned++;
    }
    
    /// <summary>
    /// Converts whole blocks of Runtime.AskFriendsTokenCountTarget tokens into cash and keeps the
    /// remainder. Each block pays one third of AlliancePowerupPrice, floored. Example: with target
    /// 5, 12 tokens and price 100, 2 blocks pay 2 × 33 = 66 and 2 tokens remain. Because the test
    /// is strict, a count exactly equal to the target is not converted yet.
    /// </summary>
    public static void CheckAndUpdateAlliancePowerupCount()
    {
        if (messageCenterTokensEarned > Runtime.AskFriendsTokenCountTarget)
        {
            int tokensEarnedCount = messageCenterTokensEarned / Runtime.AskFriendsTokenCountTarget;
            float cashForAskFriendsPowerup = Mathf.Floor(Runtime.AlliancePowerupPrice/3f);
            Economy.AddCash(Convert.ToInt32(cashForAskFriendsPowerup * tokensEarnedCount));
            MessageCenterTokensEarned = messageCenterTokensEarned % Runtime.AskFriendsTokenCountTarget;
        }
    }

    /// <summary>
    /// Keeps the last five session turn counts, oldest first. FireAdjustAndFirebaseEventsForSession
    /// runs only while the list is still filling. Once the list is full, the oldest count is
    /// dropped and no event fires.
    /// </summary>
    public static void UpdateSessionTurncountList(int currSessionCount)
    {
        if(sessionTurnCountList.Count < 5)
        {
            sessionTurnCountList.Add(currSessionCount);
            FireAdjustAndFirebaseEventsForSession();
        }
        else
        {
            sessionTurnCountList.RemoveAt(0);
            sessionTurnCountList.Add(currSessionCount);
        }
    }


    /// <summary>
    /// Adds at most one averaged point per local calendar day to averageWordScoreList and
    /// averageGameScoreList, each point covering daysCombinedInList days. While the last point has
    /// room, today's value is folded into it. Once 15 points exist, adjacent pairs are merged and
    /// the days per point double, until a point covers 8 days. From then on the oldest point is
    /// dropped instead.
    /// </summary>
    public static void UpdateAverageWordAndGameScoreLists()
    {
        // Once an update has run today, later calls on the same local date do nothing.
        if (PSUtil.ConvertTimestampToDateTime(lastAverageUpdatedTime).Date >= DateTime.Now.Date)
            return;

        // The last point still has room, so today's average is folded in as a running mean; the
        // lists must be non-empty here. Example: last 20.0 over 2 days with today at 26.0 gives
        // (40 + 26) / 3 = 22.0, and currentDaysCombined becomes 3.
        if (currentDaysCombined < daysCombinedInList)
        {
            float lastElement = averageWordScoreList[averageWordScoreList.Count - 1];
            float newAvgWordScore = (float)Math.Round((((lastElement * currentDaysCombined) + GetAverageWordScoreFloat()) / (currentDaysCombined + 1)),2);
            averageWordScoreList.RemoveAt(averageWordScoreList.Count - 1);
            averageWordScoreList.Add(newAvgWordScore);

            lastElement = averageGameScoreList[averageGameScoreList.Count - 1];
            float newAvgGameScore = (float)Math.Round((((lastElement * currentDaysCombined) + GetAverageGameScoreFloat()) / (currentDaysCombined + 1)), 2);
            averageGameScoreList.RemoveAt(averageGameScoreList.Count - 1);
            averageGameScoreList.Add(newAvgGameScore);

            currentDaysCombined += 1;
        }
        else
        {
            //Still haven't reached the size limit of the list. Directly add the new value
            if (averageWordScoreList.Count < 15)
            {
                // Below 15 points, today's values start a new point.
                averageWordScoreList.Add(GetAverageWordScoreFloat());
                averageGameScoreList.Add(GetAverageGameScoreFloat());
            }
            else //Max list size reached. Combine the averages.
            {
                // At 8 days per point the lists stop merging and slide: the oldest point is
                // dropped and today's is appended.
                if (daysCombinedInList == 8) 
                {
                    averageWordScoreList.RemoveAt(0);
                    averageWordScoreList.Add(GetAverageWordScoreFloat());
                    averageGameScoreList.RemoveAt(0);
                    averageGameScoreList.Add(GetAverageGameScoreFloat());
                }
                else
                {
                    // Merge step: today's value is appended, adjacent pairs are averaged and
                    // rounded to 2 places, and a lone last value is carried through unchanged when
                    // the count is odd. Example: 15 points plus today give 16 values, which become
                    // 8 points.
                    List<float> combinedAverageMovelist = new List<float>();
                    averageWordScoreList.Add(GetAverageWordScoreFloat());
                    for (int i = 0; i < averageWordScoreList.Count - 1; i += 2)
                    {
                        combinedAverageMovelist.Add((float)Math.Round(((averageWordScoreList[i] + averageWordScoreList[i + 1]) / 2.0f),2));
                    }

                    if (averageWordScoreList.Count % 2 == 1)
                    {
                        combinedAverageMovelist.Add(averageWordScoreList[averageWordScoreList.Count - 1]);
                    }

                    averageWordScoreList = new List<float>(combinedAverageMovelist);
                    // A fresh buffer is allocated for the game-score list, so the word-score
                    // result just copied is not shared with it.
                    combinedAverageMovelist = new List<float>();
                    averageGameScoreList.Add(GetAverageGameScoreFloat());
                    for (int i = 0; i < averageGameScoreList.Count - 1; i += 2)
                    {
                        combinedAverageMovelist.Add((float)Math.Round(((averageGameScoreList[i] + averageGameScoreList[i + 1]) / 2.0f), 2));
                    }

                    if (averageGameScoreList.Count % 2 == 1)
                    {
                        combinedAverageMovelist.Add(averageGameScoreList[averageGameScoreList.Count - 1]);
                    }

                    averageGameScoreList = new List<float>(combinedAverageMovelist);

                    // Each remaining point now covers twice as many days.
                    daysCombinedInList *= 2;
                }
            }

            // After any new point or merge, the last point restarts as holding one day.
            currentDaysCombined = 1;
        }

        // The timestamp and dirtyBit are set only when a point was added or updated; the early
        // return above skips both.
        lastAverageUpdatedTime = PSUtil.GetCurrentTimestamp();
        dirtyBit = true;
    }


    /// <summary>
    /// Keeps running averages, over completed games, of the percentage of double and triple letter
    /// and word squares the player covered. Both players' word records are replayed onto a shadow
    /// grid, alternating by index. Each square is credited to whoever covered it first, and only
    /// the player's own squares are counted.
    /// </summary>
    public static void UpdateBonusTilesPlayedStats(MultiPlayerGame mpGame)
    {
        //Do not add stats for non completed games
        if (mpGame.GameStatus == -3 || mpGame.GameStatus == -4
            || mpGame.GameStatus == -1 || mpGame.GameStatus == -2 || mpGame.GameStatus == -5
            || mpGame.GameStatus == -6)
            return;

        // These are the board totals per square type and serve as denominators for the percentages
        // below; mini games use the smaller counts.
        int totalDl = 24;
        int totalTl = 20;
        int totalDw = 12;
        int totalTw = 8;

        if (mpGame.IsMiniGame())
        {
            totalDl = 8;
            totalTl = 8;
            totalDw = 4;
            totalTw = 4;
        }

        // 'wi' holds ','-separated entries, one per index. Each entry is a ':'-joined list of
        // words, and each word is 'id$startPos$dir', where dir '0' means horizontal.
        List<string> p1Words = mpGame.Player1Info["wi"].Split(',').ToList();
        List<string> p2Words = mpGame.Player2Info["wi"].Split(',').ToList();
        
        bool isP1 = false;
        if (mpGame.Player1RefId == UserWrapper.SyncId)
        {
            isP1 = true;
        }

        int totalDlUsed = 0,  totalDwUsed = 0, totalTlUsed = 0, totalTwUsed = 0;

        try
        {
            List<string> listOfWords = new List<string>();
            List<string> wordInfo = new List<string>();
            string wordStr;

            int wordId, startPos;
            bool isHorizontal;
            // Shadow board: '0' means free, '1' means first covered by Player1 and '2' means first
            // covered by Player2. A covered square is skipped, so a letter shared by crossing
            // words counts once.
            char[,] gridWords = new char[mpGame.GridDim, mpGame.GridDim];
            for (int i = 0; i < mpGame.GridDim; i++)
            {
                for (int j = 0; j < mpGame.GridDim; j++)
                {
                    gridWords[i, j] = '0';
                }
            }
            int wordIdx = 0;
            // Entries are taken alternately, Player1's before Player2's at each index, while both
            // players have one.
            for (wordIdx = 0; wordIdx < p1Words.Count && wordIdx < p2Words.Count; wordIdx++)
            {
                listOfWords = p1Words[wordIdx].Split(':').ToList();
                
                foreach (string wordIdAndPosString in listOfWords)
                {
                    if (string.IsNullOrEmpty(wordIdAndPosString))
                        continue;

                    wordInfo = wordIdAndPosString.Split('$').ToList();
                    wordId = Convert.ToInt32(wordInfo[0]);
                    // Negative word ids are skipped without touching the grid.
                    if(wordId < 0)
                    {
                        continue;
                    }
                    wordStr = WordListManager.GetWordForIndex(wordId);
                    

                    // When the word list has no text for the id, the word is rebuilt from the
                    // grid. Only its length is used, to step across squares.
                    if (string.IsNullOrEmpty(wordStr))
                    {
                        wordStr = mpGame.ComputeWordForWordIdFromGrid(wordId.ToString(), mpGame.Player1RefId, true);

                    }

                    // Cells are row-major: row = pos / GridDim and col = pos % GridDim. Example:
                    // with GridDim 15, pos 37 is row 2, column 7, and a vertical word advances 15
                    // per letter.
                    startPos = Convert.ToInt32(wordInfo[1]);
                    isHorizontal = false;
                    if (wordInfo[2].Equals("0"))
                    {
                        isHorizontal = true;
                    }


                    for (int i = 0; i < wordStr.Length; i++)
                    {
                        int row = startPos / mpGame.GridDim;
                        int col = startPos % mpGame.GridDim;

                        //To avoid double calculation of bonus tiles that have a overlap of letters
                        if (gridWords[row, col].Equals('0'))
                        {
                            gridWords[row, col] = '1';
                            if (isP1)
                            {
                                // Letter factors are checked before word factors, and only the
                                // first matching bonus is counted for a square.
                                if (mpGame.LETTER_FACTORS[row, col] == 2)
                                {
                                    totalDlUsed++;
                                }
                                else if (mpGame.LETTER_FACTORS[row, col] == 3)
                                {
                                    totalTlUsed++;
                                }
                                else if (mpGame.WORD_FACTORS[row, col] == 2)
                                {
                                    totalDwUsed++;
                                }
                                else if (mpGame.WORD_FACTORS[row, col] == 3)
                                {
                                    totalTwUsed++;
                                }

                            }
                        }

                        if (isHorizontal)
                        {
                            startPos++;
                        }
                        else
                        {
                            startPos += mpGame.GridDim;
                        }
                    }

                }

                // Same walk for Player2's entry at this index; squares are marked '2' and counted
                // only when the player is Player2.
                listOfWords = p2Words[wordIdx].Split(':').ToList();
                
                foreach (string wordIdAndPosString in listOfWords)
                {
                    if (string.IsNullOrEmpty(wordIdAndPosString))
                        continue;
                    
                    wordInfo = wordIdAndPosString.Split('$').ToList();
                    wordId = Convert.ToInt32(wordInfo[0]);
                    if(wordId < 0)
                    {
                        continue;
                    }
                    wordStr  = WordListManager.GetWordForIndex(wordId);

                    if (string.IsNullOrEmpty(wordStr))
                    {
                        wordStr = mpGame.ComputeWordForWordIdFromGrid(wordId.ToString(), mpGame.Player2RefId, true);

                    }

                    startPos = Convert.ToInt32(wordInfo[1]);
                    isHorizontal = false;
                    if (wordInfo[2].Equals("0"))
                    {
                        isHorizontal = true;
                    }

                    for (int i = 0; i < wordStr.Length; i++)
                    {
                        int row = startPos / mpGame.GridDim;
                        int col = startPos % mpGame.GridDim;

                        if (gridWords[row, col].Equals('0'))
                        {
                            gridWords[row, col] = '2';
                            if (!isP1)
                            {
                                if (mpGame.LETTER_FACTORS[row, col] == 2)
                                {
                                    totalDlUsed++;
                                }
                                else if (mpGame.LETTER_FACTORS[row, col] == 3)
                                {
                                    totalTlUsed++;
                                }
                                else if (mpGame.WORD_FACTORS[row, col] == 2)
                                {
                                    totalDwUsed++;
                                }
                                else if (mpGame.WORD_FACTORS[row, col] == 3)
                                {
                                    totalTwUsed++;
                                }

                            }
                        }

                        if (isHorizontal)
                        {
                            startPos++;
                        }
                        else
                        {
                            startPos += mpGame.GridDim;
                        }
                    }
                }
            }

            // If Player1 has one entry more than Player2, that trailing entry is walked here after
            // the loop. Only that single extra index is handled.
            if (wordIdx < p1Words.Count)
            {
                listOfWords = p1Words[wordIdx].Split(':').ToList();
                
                foreach (string wordIdAndPosString in listOfWords)
                {
                    if (string.IsNullOrEmpty(wordIdAndPosString))
                        continue;
                    
                    wordInfo = wordIdAndPosString.Split('$').ToList();
                    wordId = Convert.ToInt32(wordInfo[0]);
                    if(wordId < 0)
                    {
                        continue;
                    }
                    wordStr = WordListManager.GetWordForIndex(wordId);

                    if (string.IsNullOrEmpty(wordStr))
                    {
                        wordStr = mpGame.ComputeWordForWordIdFromGrid(wordId.ToString(), mpGame.Player1RefId, true);

                    }

                    startPos = Convert.ToInt32(wordInfo[1]);
                    isHorizontal = false;
                    if (wordInfo[2].Equals("0"))
                    {
                        isHorizontal = true;
                    }


                    for (int i = 0; i < wordStr.Length; i++)
                    {
                        int row = startPos / mpGame.GridDim;
                        int col = startPos % mpGame.GridDim;

                        if (gridWords[row, col].Equals('0'))
                        {
                            gridWords[row, col] = '1';
                            if (isP1)
                            {
                                if (mpGame.LETTER_FACTORS[row, col] == 2)
                                {
                                    totalDlUsed++;
                                }
                                else if (mpGame.LETTER_FACTORS[row, col] == 3)
                                {
                                    totalTlUsed++;
                                }
                                else if (mpGame.WORD_FACTORS[row, col] == 2)
                                {
                                    totalDwUsed++;
                                }
                                else if (mpGame.WORD_FACTORS[row, col] == 3)
                                {
                                    totalTwUsed++;
                                }

                            }
                        }

                        if (isHorizontal)
                        {
                            startPos++;
                        }
                        else
                        {
                            startPos += mpGame.GridDim;
                        }
                    }

                }
            }
          
        }
        catch(Exception e)
        {
            // A malformed entry stops the walk and is logged, but the counts gathered so far are
            // still averaged in below.
            Debug.LogException(e);
        }

        // Running mean: new = (old × n + thisGame) / (n + 1), where this game's percentage uses
        // integer division. Example: old 41 over n = 3 games and 6 of 24 double-letter squares (25
        // percent) gives (123 + 25) / 4 = 37.
        dlPercentageUsed = (dlPercentageUsed * completedGamesForBonusTiles + ((totalDlUsed*100)/ totalDl))/(completedGamesForBonusTiles + 1);
        tlPercentageUsed = (tlPercentageUsed * completedGamesForBonusTiles + (totalTlUsed * 100) / totalTl) / (completedGamesForBonusTiles + 1);
        dwPercentageUsed = (dwPercentageUsed * completedGamesForBonusTiles + (totalDwUsed * 100) / totalDw) / (completedGamesForBonusTiles + 1);
        twPercentageUsed = (twPercentageUsed * completedGamesForBonusTiles + (totalTwUsed * 100) / totalTw) / (completedGamesForBonusTiles + 1);

        // The game count rises after all four averages are updated, since each one uses the old
        // count as its weight.
        completedGamesForBonusTiles++;
        dirtyBit = true;
    }

    /// <summary>
    /// When Runtime.Minibotgamecd is -1, that value is copied into miniBotGameCooldownTime.
    /// Otherwise, once the stored end time has passed, a new end time is set Minibotgamecd hours
    /// ahead and miniBotGameCreatedCount resets to 0. Example: a setting of 6 gives now + 21600
    /// seconds.
    /// </summary>
    public static void CheckAndSetMiniBotGameCooldownTime()
    {
        long currentTimestamp = PSUtil.GetCurrentTimestamp();
        if (Runtime.Minibotgamecd == -1)
        {
            miniBotGameCooldownTime = Runtime.Minibotgamecd;
        }
        else if(miniBotGameCooldownTime < currentTimestamp)
        {
            miniBotGameCooldownTime = currentTimestamp + (Runtime.Minibotgamecd * 3600);
            miniBotGameCreatedCount = 0;
        }
    }

    /// <summary>
    /// Applies one turn's score to the leaderboard. A booster adds half the turn score, rounded up.
    /// It comes free from berserk mode, or from BoosterCount when boosterUsed is set and a booster
    /// remains. boostedValue is filled only when boosterUsed is true, and the stored score advances
    /// only when it is false.
    /// </summary>
    public static void UpdateLeaderboardData(int turnScore, bool boosterUsed, out int boostedValue)
    {
        boostedValue = 0;
        int boosterValue = 0;
        // Berserk mode takes priority and spends no booster, even when boosterUsed is set.
        if (IsBerserkModeActive())
        {
            boosterValue = (int)Math.Ceiling(turnScore * 0.5f); 
        }
        else if(boosterUsed && boosterCount > 0)
        {
            // Example: turnScore 25 gives ceil(12.5) = 13, so boostedValue is 38.
            boosterValue = (int) Math.Ceiling(turnScore * 0.5);
            BoosterCount--;
            Track.TrackCounter("booster", "spend", "", "", BoosterCount.ToString(), "1" , "", "", "");
        }
        
        if(boosterUsed)
            boostedValue = turnScore + boosterValue;

        // Smart-bot and solo games scale both values by LeaderboardSoloGameScoreFactor, rounding
        // up. The berserk tally below uses the unscaled boosterValue.
        if (GameController.currentGame != null && (GameController.currentGame.IsSmartBotGame() || GameController.currentGame.isSoloPlayGame()))
        {
            turnScore = Mathf.CeilToInt(turnScore * Runtime.LeaderboardSoloGameScoreFactor);
            boostedValue = Mathf.CeilToInt(boostedValue * Runtime.LeaderboardSoloGameScoreFactor);
        }

        if(IsBerserkModeActive())
        {
            BerserkBoostedScore += boosterValue;
        }

        if (!boosterUsed)
        {
            SetLeaderboardScore(leaderboardScore + turnScore, "update_lb_data");
        }
    }

    /// <summary>
    /// Resets every leaderboard value held here: score, boosters, claim flag and the berserk tally.
    /// </summary>
    public static void ResetLeaderboardValues()
    {
        SetLeaderboardScore(0, "reset");
        BoosterCount = 0;
        LeaderboardRewardClaimed = false;
        ResetBerserkValues();
    }

    public static void ResetBerserkValues()
    {
        BerserkBoostedScore = 0;
    }

    /// <summary>
    /// Spends Runtime.LeaderboardBoosterCost, grants LeaderboardDataManager.BoosterMoveCount
    /// boosters and records Booster as the last power-up used. Both tracking events report the cash
    /// total after the purchase.
    /// </summary>
    public static void BuyLeaderboardBooster(string trackO="")
    {
        Economy.SubtractCash(Runtime.LeaderboardBoosterCost);
        BoosterCount += LeaderboardDataManager.BoosterMoveCount;
	    LocalSessionDataManager.LastPowerUpUsed = (int)PowerupTypes.Booster;
        Track.TrackCounter("booster", "purchase", "", "", Economy.TotalCash.ToString(), Runtime.LeaderboardBoosterCost.ToString(), "", "", "");
        Track.TrackCounter("cash", "spend", "booster", trackO, Economy.TotalCash.ToString(), Runtime.LeaderboardBoosterCost.ToString(), "", "", "");
    }

    public static void SetLeaderboardCurrentBucketId(string bucketId)
    {
        LeaderboardCurrentBucketId = bucketId;
    }

    public static void AddBoosterPowerups(int countToAdd)
    {
        BoosterCount += countToAdd;
    }
    
    public static void SetLeaderboardNextBucketId(string bucketId)
    {
        LeaderboardNextBucketId = bucketId;
    }

    public static void UpdateTotalMovesPlayedInSevenDays()
    {
        TotalMovesPlayedInSevenDays += 1;
    }

    /// <summary>
    /// Integer division by 7, so 20 moves give 2.
    /// </summary>
    public static int GetAverageMovesPlayedInSevenDays()
    {
        return (totalMovesPlayedInSevenDays / 7);
    }

    public static bool IsBoosterActive()
    {
        if (boosterCount > 0)
            return true;

        return false;
    }

    /// <summary>
    /// All three must hold: an active leaderboard, a set server time and a started berserk timer.
    /// </summary>
    public static bool IsBerserkModeActive()
    {
        return LeaderboardDataManager.IsLeaderBoardActive() && IsServerTimeSet && BerserkModeTimer.Instance.HasBerserkModeTimeStarted;
    }

    public static void SetLeaderboardClaimState(bool state)
    {
        LeaderboardRewardClaimed = state;
    }
    
    /// <summary>
    /// Sums the comma-separated per-day move counts in movesPlayedPerDayList; a null or empty
    /// string gives 0.
    /// </summary>
    public static int GetPreviousWeekMovesPlayedV2()
    {
        int totalMoves = 0;
        if(!string.IsNullOrEmpty(movesPlayedPerDayList))
        {
            List<int> movesPerDay = PSUtil.ConvertStringToIntList(movesPlayedPerDayList, ",");
            foreach (int item in movesPerDay)
            {
                totalMoves += item;
            }
        }

        return totalMoves;
    }
    
    
    /// <summary>
    /// Sums the per-day scores in moveScoresPerDayList, using the same format and the same
    /// empty-string result.
    /// </summary>
    public static int GetPreviousWeekMoveScores()
    {
        int totalScore = 0;
        if (!string.IsNullOrEmpty(moveScoresPerDayList))
        {
            List<int> movesPerDay = PSUtil.ConvertStringToIntList(moveScoresPerDayList, ",");
            foreach (int item in movesPerDay)
            {
                totalScore += item;
            }
        }

        return totalScore;
    }

    /// <summary>
    /// Divides the V2 per-day score total by the V2 per-day move total, so both cover the same
    /// period.
    /// </summary>
    public static int GetPreviousWeekAverageWordScore()
    {
        int weekMoves = GetPreviousWeekMovesPlayedV2();
        int weekScores = GetPreviousWeekMoveScores();
        // Integer division, so 130 points over 12 moves give 10; zero moves return 0 instead of
        // dividing.
        return ( weekMoves == 0 ? 0 : weekScores / weekMoves);
    }

    /// <summary>
    /// Returns the same sum over moveScoresPerDayList as GetPreviousWeekMoveScores.
    /// </summary>
    public static int GetPreviousWeekPointsScoredV2()
    {
        int totalScore = 0;
        if (!string.IsNullOrEmpty(moveScoresPerDayList))
        {
            List<int> movesPerDay = PSUtil.ConvertStringToIntList(moveScoresPerDayList, ",");
            foreach (int item in movesPerDay)
            {
                totalScore += item;
            }
        }

        return totalScore;
    }
    
    public static void SetFreePowerupGrantType(PowerupTypes powerupType)
    {
        FreePowerupGrantType = powerupType;
    }
    
    public static void SetFreePowerupEodTime(long eodTs)
    {
        FreePowerupEodTs = eodTs;
    }
    
    public static void SetFreePowerupLastViewTs(long ts)
    {
        FreePowerupLastViewTs = ts;
    }
    
    /// <summary>
    /// Each call adds AddRefidsForProfileSync to ProfileManager.addProfiles again, so calling it
    /// twice makes the handler run twice per event.
    /// </summary>
    public static void InitializeForBlockedRefids()
    {
        ProfileManager.addProfiles += AddRefidsForProfileSync;
        Logger.Log(LogFilter.GenericMessage, "ADD method attached : BLOCKED");

    }

    /// <summary>
    /// Queues each distinct non-empty blocked refid for profile sync and stamps every one with the
    /// same current timestamp. The local HashSet, checked by Util.IsStringEmptyOrPresentInHashSet,
    /// skips empties and repeats.
    /// </summary>
    private static void AddRefidsForProfileSync()
    {
        Logger.Log(LogFilter.GenericMessage, "ADD method called : BLOCKED");

        long timestamp = PSUtil.GetCurrentTimestamp();
        HashSet<string> blockedRefidsToSync = new HashSet<string>();

        foreach (string refid in blockedRefids)
        {
            if (Util.IsStringEmptyOrPresentInHashSet(refid,blockedRefidsToSync) == true)
            {
                continue;
            }
            blockedRefidsToSync.Add(refid);
            ProfileManager.SetLastSyncTimeForProfile(refid, timestamp);
        }

        ProfileManager.AddToProfilesToSync(blockedRefidsToSync);
    }

    public static void IncrementW2eTileRackShowCount()
    {
        W2ETileRackShownCount += 1;
    }
    
    public static void SetW2eTileRackCooldownTs(long value)
    {
        W2ETileRackShowCooldownTs = value;
    }
    
    public static void SetW2eTileRackFirstShownTs(long value)
    {
        W2ETileRackFirstShownTs = value;
    }

    public static bool CheckIfPlayerMuted(string refId)
    {
        if (mutedPlayers.Contains(refId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The mute is recorded, the chat status timestamp is refreshed and dirtyBit is set on every
    /// call.
    /// </summary>
    public static void MuteChatWithPlayer(string refId)
    {
        mutedPlayers.Add(refId);
        LocalSessionDataManager.UpdateChatStatusWithTimeStamp(refId);
        dirtyBit = true;
    }

    /// <summary>
    /// The chat status timestamp is refreshed even when refId was not muted; dirtyBit is set only
    /// when an entry was removed.
    /// </summary>
    public static void AllowChatWithPlayer(string refId)
    {
        if (mutedPlayers.Contains(refId))
        {
            mutedPlayers.Remove(refId);
            dirtyBit = true;
        }
        LocalSessionDataManager.UpdateChatStatusWithTimeStamp(refId);
    }

    /// <summary>
    /// Takes the given name and sets profilePic to 0.
    /// </summary>
    public static void UpdateProfileInformationWithFbInfo(string fbName)
    {
        Name = fbName;
        profilePic = 0;
    }

    /// <summary>
    /// True while ServerTime is strictly before AdFreeDaysEndTimestamp.
    /// </summary>
    public static  bool AreAdFreeDaysOngoing()
    {
        return (ServerTime < AdFreeDaysEndTimestamp);
    }

    /// <summary>
    /// Fires one Adjust event and one Firebase event when wins plus losses plus draws equals
    /// exactly one multiple of 25 from 100 to 350. Other totals fire nothing, so a milestone total
    /// that is never seen on a call is never reported.
    /// </summary>
    static void CheckAndFireGameCompleteEvents()
    {
        int gamesCompleted = WinValue + LossValue + DrawValue;
        if (gamesCompleted == 100)
        {
            Util.fireAdjustEvent("fxpa1x", "100_game_complete");
            Library.FirebaseEvents.FireFirebaseEvent("game_complete_100");
        }
        else if (gamesCompleted == 125)
        {
            Util.fireAdjustEvent("c971po", "125_game_complete");
            Library.FirebaseEvents.FireFirebaseEvent("game_complete_125");
        }
        else if (gamesCompleted == 150)
        {
            Util.fireAdjustEvent("wfoq93", "150_game_complete");

            Library.FirebaseEvents.FireFirebaseEvent("game_complete_150");
        }
        else if (gamesCompleted == 175)
        {
            Util.fireAdjustEvent("dxz8yq", "175_game_complete");
            Library.FirebaseEvents.FireFirebaseEvent("game_complete_175");
        }
        else if (gamesCompleted == 200)
        {
            Util.fireAdjustEvent("otkrf0", "200_game_complete");
            Library.FirebaseEvents.FireFirebaseEvent("game_complete_200");
        }
        else if (gamesCompleted == 225)
        {
            Util.fireAdjustEvent("d5vs6y", "225_game_complete");
            Library.FirebaseEvents.FireFirebaseEvent("game_complete_225");
        }
        else if (gamesCompleted == 250)
        {
            Util.fireAdjustEvent("f8r6yo", "250_game_complete");
            Library.FirebaseEvents.FireFirebaseEvent("game_complete_250");
        }
        else if (gamesCompleted == 275)
        {
            Util.fireAdjustEvent("7o42li", "275_game_complete");
            Library.FirebaseEvents.FireFirebaseEvent("game_complete_275");
        }
        else if (gamesCompleted == 300)
        {
            Util.fireAdjustEvent("jwsxaw", "300_game_complete");
            Library.FirebaseEvents.FireFirebaseEvent("game_complete_300");
        }
        else if (gamesCompleted == 325)
        {
            Util.fireAdjustEvent("ld5rrw", "325_game_complete");
            Library.FirebaseEvents.FireFirebaseEvent("game_complete_325");
        }
        else if (gamesCompleted == 350)
        {
            Util.fireAdjustEvent("surnf3", "350_game_complete");
            Library.FirebaseEvents.FireFirebaseEvent("game_complete_350");
        }
    }
}
