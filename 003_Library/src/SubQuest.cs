/*
 * Parses a quest's sub-quest from one "type$info" entry, or from several such entries joined by
 * '*'. It keeps the first entry whose type is accepted and solvable. For types 1 and 2 the target
 * may be raised from the player's previous-week totals. GetReadableInfo turns the kept type and
 * value into a display sentence with singular or plural wording. GetEncodedInfo writes the pair
 * back in the same "type$info" form.
 */
using System;
using System.Text;
using UnityEngine;

public class SubQuest
{
    /// <summary>
    /// Type of the kept entry. It stays 0, and questInfo stays null, when every entry is skipped.
    /// </summary>
    private int type;
    private string questInfo;

    public int Type
    {
        get
        {
            return type;
        }
        // Setting the type here skips the solvability check that the constructor applies.
        set
        {
            type = value;
        }
    }

    /// <summary>
    /// Constructor which takes random quest as a data parameter based on install cohorts
    /// Sample format - type$info
    /// </summary>
    /// <param name="data"></param>
    public SubQuest(string data)
    {
        string[] subquests = null;

        //Multiple subquests as a string
        if (data.Contains("*"))
        {
            subquests = data.Split('*');
        }
        else
        {
            // Without '*', the whole string is treated as one entry.
            subquests = new string[1] { data };
        }

        foreach (string sq in subquests)
        {
            // Part 0 must be a numeric type, or Convert throws a FormatException. Part 1 is the
            // target value and is read only after the type passes.
            string[] questParts = sq.Split('$');

            // Only types up to 22, or exactly 100, pass, and then only if CheckIfQuestSolvable
            // allows them. For example, "11$2*1$50" with power-ups locked skips the first entry
            // and keeps type 1.
            int t = Convert.ToInt32(questParts[0].Trim());
            //Skip if sub quest is not solvable or if quest type invalid
            if ((t > 22 && t != 100) || !WeeklyQuests.CheckIfQuestSolvable(t))
            {
                continue;
            }
            type = t;
            int pi;
            int a;
            // For type 1, the target becomes the larger of the given value and previous-week
            // points times 0.42857143, truncated. For example, 700 points gives 300, so "250"
            // becomes "300" while "400" is kept. Part 1 must be numeric here.
            if (type == 1)
            {
                pi = Game.GetPreviousWeekPointsScored();

                if (((float)pi * 0.42857143f) > Convert.ToInt32(questParts[1]))
                {
                    a = (int)((float)pi * 0.42857143f);
                    questInfo = a + "";
                }
                else
                    questInfo = questParts[1];
            }
            else if (type == 2)
            {
                // Type 2 applies the same rule to the moves played in the previous week.
                pi = Game.GetPreviousWeekMovesPlayed();

                if (((float)pi * 0.42857143f) > Convert.ToInt32(questParts[1]))
                {
                    a = (int)((float)pi * 0.42857143f);
                    questInfo = a + "";
                }
                else
                    questInfo = questParts[1];
            }
            else
            {
                questInfo = questParts[1];
            }
            // Stopping at the first accepted entry makes later entries act only as fallbacks.
            break;
        }
    }

    public string QuestInfo { get => questInfo; set => questInfo = value; }

    public string GetReadableInfo()
    {
        StringBuilder readableInfo = new StringBuilder();
        int infoInt = 0;
        // infoInt stays 0 when questInfo is not a number, so such values get the singular wording.
        int.TryParse(questInfo, out infoInt);
        // Each case builds one sentence, and counts above 1 take the plural. For example, "5"
        // gives "Play 5 moves" and "1" gives "Play 1 move". A type with no case returns an empty
        // string.
        switch (type)
        {
            case (int)QUEST_TYPES.QUEST_TYPE_SCORE:
                readableInfo.Append(@"Score ").Append(questInfo).Append(@" points");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_MOVES_PLAYED:
                readableInfo.Append(@"Play ").Append(questInfo);
                // Append returns the same builder, so assigning its result keeps the same
                // instance.
                readableInfo = infoInt > 1 ? readableInfo.Append(" moves") : readableInfo.Append(" move");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_GAMES_STARTED:
                readableInfo.Append(@"Start ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" games") : readableInfo.Append(" game");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_INVITE_FRIEND:
                readableInfo.Append(@"Send invite to ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" friends") : readableInfo.Append(" friend");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SUCCESS_REFER:
                readableInfo.Append(@"Invite ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" friends") : readableInfo.Append(" friend");
                readableInfo.Append(" to Word Wars successfully");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_GAMES_COMPLETED:
                readableInfo.Append(@"Complete ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" games") : readableInfo.Append(" game");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_30PLUS:
                readableInfo.Append(@"Play ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" words") : readableInfo.Append(" word");
                readableInfo.Append(" of 30+ points");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_JQXZ:
                readableInfo.Append(@" Play ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" words") : readableInfo.Append(" word");
                readableInfo.Append(" using JQXZ");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_TW:
                readableInfo.Append(@" Play ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" words") : readableInfo.Append(" word");
                readableInfo.Append(" by covering TW");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_DW:
                readableInfo.Append(@" Play ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" words") : readableInfo.Append(" word");
                readableInfo.Append(" by covering DW");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_START_AND_PLAY:
                // This case, like the other fixed sentences, does not use questInfo.
                readableInfo.Append(@"Start new game and play a turn");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_WR:
                readableInfo.Append(@"Use Word Radar ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" times") : readableInfo.Append(" time");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_SS:
                readableInfo.Append(@"Use Super Swap ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" times") : readableInfo.Append(" time");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SHARE_PROFILE:
                readableInfo.Append(@"Share your profile");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SEND_CHALLENGE:
                readableInfo.Append(@"Send a challenge to your friend");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SHARE_GAMEWIN:
                readableInfo.Append(@"Share a game win");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_CHAT_WITH_FRIENDS:
                readableInfo.Append(@"Chat with ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" friends") : readableInfo.Append(" friend");
                readableInfo.Append(" on WordWars");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_6LETTERS:
                readableInfo.Append(@"Play ").Append(questInfo).Append(" six-letter ");
                readableInfo = infoInt > 1 ? readableInfo.Append(@"words") : readableInfo.Append(@"word");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_7LETTERS:
                readableInfo.Append(@"Play ").Append(questInfo).Append(" seven-letter ");
                readableInfo = infoInt > 1 ? readableInfo.Append(@"words") : readableInfo.Append(@"word");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SEND_CHALLENGE_TO_CONTACT:
                readableInfo.Append(@"Send a challenge to your contact");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_CREATE_MINI_BROADCAST:
                readableInfo.Append(@"Create ").Append(questInfo).Append(" Broadcast ");
                readableInfo = infoInt > 1 ? readableInfo.Append(@"Challenges") : readableInfo.Append(@"Challenge");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_JOIN_MINI_BROADCAST:
                readableInfo.Append(@"Join ").Append(questInfo).Append(" Broadcast ");
                readableInfo = infoInt > 1 ? readableInfo.Append(@"Challenges") : readableInfo.Append(@"Challenge");
                break;
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_ANTONYM:
                readableInfo.Append(@"Use Word Reveal ").Append(questInfo);
                readableInfo = infoInt > 1 ? readableInfo.Append(" times") : readableInfo.Append(" time");
                break;
        }
        return readableInfo.ToString();
    }

    /// <summary>
    /// Produces the single-entry form that the constructor reads; for example, type 3 with "2"
    /// gives "3$2". Passing it back through the constructor reapplies the type checks and, for
    /// types 1 and 2, the previous-week rule.
    /// </summary>
    public string GetEncodedInfo()
    {
        return type + @"$" + questInfo;
    }
}
