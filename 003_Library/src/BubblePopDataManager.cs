/*
 * Decides whether one of four bubble kinds (coin, W2E, xpromo, IAP) may be shown, and keeps the
 * view history that decision depends on. Tuning values come from Runtime.BubblePopData, a
 * colon-separated string whose sections hold '$'-separated values, with built-in fallbacks chosen
 * by Experiments.BubblePop; list settings are parsed once and cached, while scalar ones are
 * re-read on each get. Load restores timestamps, daily counts and per-game xpromo counters from a
 * JSON file and Save writes them back, while the UpdateData methods and SetBubbleCooldown change
 * that state after a bubble view or a game click. CanShowBubblePopAnimation is the entry point:
 * variants 1 and 2 use an inline priority check, while variants 3 and 4 go through
 * ShowBubblePopAnimation, which pairs Triggers with Eligibilities for each bubble kind.
 * ProdIdForIapPackage and UpsellPackage pick the coin pack that an IAP bubble offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Contains all required methods for showing any of the Bubbles.
/// 1. Data load
/// 2. Data save
/// 3. Check if animation can be shown for any of them
/// 4. Update data after Coin-Bubble view
/// 5. Update data after W2E-Bubble view
/// 6. Update data after Xpromo-Bubble view
/// </summary>
public class BubblePopDataManager
{
    #region DATA_SAVE_LOAD

    /// <summary>
    /// List settings stay empty until their getter first runs. The getter then fills them, and
    /// later calls return the cached list. Positions follow the bubble indexes COIN_BUBBLE to
    /// IAP_BUBBLE.
    /// </summary>
    static List<int> pspnBubblePopDuration = new List<int>();
    static List<int> pspnBubblePopMinDaysToShow = new List<int>();
    /// <summary>
    /// Per-bubble cooldowns. The variant 1 and 2 path multiplies them by 3600 and uses index 3 as
    /// the wait after any bubble. Eligibilities adds them to timestamps as they are and uses index
    /// 4 as the wait after a bubble of another kind.
    /// </summary>
    static List<double> pspnBubblePopCooldown = new List<double>();
    static List<int> pspnBubblePopShowToPayer = new List<int>();
    /// <summary>
    /// Daily caps per bubble kind. The variant 1 and 2 path compares index 3 with the sum of
    /// today's counts, and Eligibilities compares index 4 with it.
    /// </summary>
    static List<int> pspnBubblePopCountPerDay = new List<int>();
    /// <summary>
    /// Scalar settings hold their fallback here. The getter overwrites them from
    /// Runtime.BubblePopData on every get when that string is non-empty.
    /// </summary>
    static int pspnBubblePopXpromoRank = 10;
    static List<double> pspnBubblePopRewardMultiplier = new List<double>();
    static int pspnBubblePopGameViewCooldown = 2;
    static int pspnBubblePopGameClickCooldown = 1;
    static int pspnBubblePopW2eCheckState = 0;

    /// <summary>
    /// Settings from here on are only loaded when Experiments.BubblePop is 3 or 4. In other
    /// variants the lists stay empty and the scalars keep these values.
    /// </summary>
    static List<double> pspnBubblePopTriggerMoveNumberToday = new List<double>();
    static List<int> pspnBubblePopTimeBasedTrigger = new List<int>();
    static List<int> pspnBubblePopTriggerNoBubble = new List<int>();
    static List<int> pspnBubblePopDayGapForSameKind = new List<int>();
    static List<int> pspnBubblePopTotalBubblesOfEachType = new List<int>();
    static int pspnBubblePopSoundSwitch = 0;
    static int pspnBubblePopMinimumBalance = 100;
    static int pspnBubblePopTriggerDaysIap = 10;
    static int pspnBubblePopMinimumDaysForIapPackage = 7;
    static int pspnBubblePopForLowEngagedUsers = 0;
    static List<double> pspnBubblePopRewardMultipleForLowEngaged = new List<double>();
    static int pspnBubblePopXpromoTopGames = 0;
    static int pspnBubblePopDxDays = 0;
    static int pspnBubblePopDxRewardMultiplier = 0;
    static int pspnBubblePopMaxCapIap = 0;
    static int pspnBubblePopMaxIapSamePackageSurfacings = 0;

    /// <summary>
    /// Section 0 of Runtime.BubblePopData. For example "4$5$5:2$2$7:..." yields [4, 5, 5]. When the
    /// string is empty, the fallback has three entries in variants 1 and 2 and four otherwise.
    /// </summary>
    public static List<int> PspnBubblePopDuration
    {
        get
        {
            if (pspnBubblePopDuration.Count == 0)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    // Split(':') picks the section by position, and VALUES_DELIM then splits it
                    // into values.
                    string[] values = bubblePopData.Split(':')[0].Split(VALUES_DELIM);
                    for (int i = 0; i < values.Length; i++)
                        pspnBubblePopDuration.Add(Convert.ToInt32(values[i]));
                }
                else
                {
                    // Variants 1 and 2 get one entry each for the coin, W2E and xpromo bubbles.
                    // Other variants also get one for IAP.
                    if (Experiments.BubblePop == 1 || Experiments.BubblePop == 2)
                    {
                        var tempList = new List<int>();
                        tempList.Add(4);
                        tempList.Add(5);
                        tempList.Add(5);
                        pspnBubblePopDuration = tempList;
                    }
                    else
                    {
                        var tempList = new List<int>();
                        tempList.Add(4);
                        tempList.Add(5);
                        tempList.Add(5);
                        tempList.Add(5);
                        pspnBubblePopDuration = tempList;
                    }
                }
            }

            return pspnBubblePopDuration;
        }
    }

    /// <summary>
    /// Section 1 gives the minimum days since install before each bubble kind may appear. A value
    /// of -1 switches that kind off in both check paths.
    /// </summary>
    public static List<int> PspnBubblePopMinDaysToShow
    {
        get
        {
            if (pspnBubblePopMinDaysToShow.Count == 0)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    string[] values = bubblePopData.Split(':')[1].Split(VALUES_DELIM);
                    for (int i = 0; i < values.Length; i++)
                        pspnBubblePopMinDaysToShow.Add(Convert.ToInt32(values[i]));
                }
                else
                {
                    if(Experiments.BubblePop == 1 || Experiments.BubblePop == 2)
                    {
                        var tempList = new List<int>();
                        tempList.Add(2);
                        tempList.Add(2);
                        tempList.Add(7);
                        pspnBubblePopMinDaysToShow = tempList;
                    }
                    else
                    {
                        var tempList = new List<int>();
                        tempList.Add(2);
                        tempList.Add(2);
                        tempList.Add(7);
                        tempList.Add(10);
                        pspnBubblePopMinDaysToShow = tempList;
                    }   
                }
            }

            return pspnBubblePopMinDaysToShow;
        }
    }

    /// <summary>
    /// Section 2, parsed as doubles. In the inline path these are hours, since they are multiplied
    /// by 3600 before being compared with timestamps.
    /// </summary>
    public static List<double> PspnBubblePopCooldown
    {
        get
        {
            if (pspnBubblePopCooldown.Count == 0)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    string[] values = bubblePopData.Split(':')[2].Split(VALUES_DELIM);
                    for (int i = 0; i < values.Length; i++)
                        pspnBubblePopCooldown.Add(Convert.ToDouble(values[i]));
                }
                else
                {
                    // The fourth fallback entry is what the variant 1 and 2 path reads as the wait
                    // after any bubble.
                    if (Experiments.BubblePop == 1 || Experiments.BubblePop == 2)
                    {
                        var tempList = new List<double>();
                        tempList.Add(2);
                        tempList.Add(4);
                        tempList.Add(24);

                        tempList.Add(1);
                        pspnBubblePopCooldown = tempList;
                    }
                    else
                    {
                        // Five entries are given here, so Eligibilities can read the shared value
                        // at index 4.
                        var tempList = new List<double>();
                        tempList.Add(10);
                        tempList.Add(10);
                        tempList.Add(10);
                        tempList.Add(10);
                        tempList.Add(10);
                        pspnBubblePopCooldown = tempList;
                    }
                }
            }
            return pspnBubblePopCooldown;
        }
    }


    /// <summary>
    /// Section 3. In the inline path a payer only sees a kind whose entry is 1, while non-payers
    /// always pass. In Eligibilities, 2 admits everyone, and 0 or 1 must equal the user label (1
    /// for payers).
    /// </summary>
    public static List<int> PspnBubblePopShowToPayer
    {
        get
        {
            if (pspnBubblePopShowToPayer.Count == 0)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    string[] values = bubblePopData.Split(':')[3].Split(VALUES_DELIM);
                    for (int i = 0; i < values.Length; i++)
                        pspnBubblePopShowToPayer.Add(Convert.ToInt32(values[i]));
                }
                else
                {
                    if (Experiments.BubblePop == 1 || Experiments.BubblePop == 2)
                    {
                        var tempList = new List<int>();
                        tempList.Add(0);
                        tempList.Add(0);
                        tempList.Add(0);
                        pspnBubblePopShowToPayer = tempList;
                    }
                    else
                    {
                        var tempList = new List<int>();
                        tempList.Add(0);
                        tempList.Add(0);
                        tempList.Add(0);
                        tempList.Add(0);

                        pspnBubblePopShowToPayer = tempList;
                    }
                    
                }
            }
            return pspnBubblePopShowToPayer;
        }
    }



    /// <summary>
    /// Section 4. Both fallbacks carry a fifth entry; of the shown paths, only Eligibilities reads
    /// index 4.
    /// </summary>
    public static List<int> PspnBubblePopCountPerDay
    {
        get
        {
            if (pspnBubblePopCountPerDay.Count == 0)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    string[] values = bubblePopData.Split(':')[4].Split(VALUES_DELIM);
                    for (int i = 0; i < values.Length; i++)
                        pspnBubblePopCountPerDay.Add(Convert.ToInt32(values[i]));
                }
                else
                {
                    if (Experiments.BubblePop == 1 || Experiments.BubblePop == 2)
                    {
                        var tempList = new List<int>();
                        tempList.Add(5);
                        tempList.Add(3);
                        tempList.Add(1);

                        tempList.Add(5);
                        pspnBubblePopCountPerDay = tempList;
                    }
                    else
                    {
                        var tempList = new List<int>();
                        tempList.Add(1);
                        tempList.Add(1);
                        tempList.Add(1);
                        tempList.Add(1);

                        tempList.Add(5);
                        pspnBubblePopCountPerDay = tempList;
                    }
                }
            }

            return pspnBubblePopCountPerDay;
        }
    }

    /// <summary>
    /// Section 5, re-parsed on each get. The xpromo bubble needs at least this value minus one
    /// bubbles seen today, so the default 10 means 9.
    /// </summary>
    public static int PspnBubblePopXpromoRank
    {
        get
        {
            string bubblePopData = Runtime.BubblePopData;

            if (bubblePopData != "")
            {
                pspnBubblePopXpromoRank = Convert.ToInt32(bubblePopData.Split(':')[5]);
            }
            return pspnBubblePopXpromoRank;
        }
    }

    /// <summary>
    /// Section 6. An entry such as "2#5" is replaced by UnityEngine.Random.Range(2, 5), which
    /// excludes the upper bound, so it yields 2, 3 or 4. Because the list is cached, the draw
    /// happens once and is reused on later gets.
    /// </summary>
    public static List<double> PspnBubblePopRewardMultiplier
    {
        get
        {
            if (pspnBubblePopRewardMultiplier.Count == 0)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    string[] values = bubblePopData.Split(':')[6].Split(VALUES_DELIM);
                    if (values.Length != 0)
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            string value = values[i];
                            if (value.Contains("#"))
                            {
                                string[] range = value.Split('#');
                                pspnBubblePopRewardMultiplier.Add(
                                    UnityEngine.Random.Range(
                                        Convert.ToInt32(range[0]),
                                        Convert.ToInt32(range[1])
                                    )
                                );
                            }
                            else
                            {
                                pspnBubblePopRewardMultiplier
                                    .Add(Convert.ToDouble(values[i]));
                            }
                        }
                    }
                }
                else
                {
                    if (Experiments.BubblePop == 1 || Experiments.BubblePop == 2)
                    {
                        var tempList = new List<double>();
                        tempList.Add(5);
                        tempList.Add(1);
                        tempList.Add(110);

                        pspnBubblePopRewardMultiplier = tempList;
                    }
                    else
                    {
                        var tempList = new List<double>();
                        tempList.Add(5);
                        tempList.Add(1);
                        tempList.Add(110);
                        tempList.Add(31);

                        pspnBubblePopRewardMultiplier = tempList;
                    }
                }
            }

            return pspnBubblePopRewardMultiplier;
        }
    }


    /// <summary>
    /// Section 7 gives the view count after which IsGameViewOrClickCooldownReached holds for a
    /// game.
    /// </summary>
    public static int PspnBubblePopGameViewCooldown
    {
        get
        {
            string bubblePopData = Runtime.BubblePopData;

            if (bubblePopData != "")
            {
                pspnBubblePopGameViewCooldown = Convert.ToInt32(bubblePopData.Split(':')[7]);
            }

            return pspnBubblePopGameViewCooldown;
        }
    }
    /// <summary>
    /// Section 8 gives the click count after which IsGameViewOrClickCooldownReached holds for a
    /// game.
    /// </summary>
    public static int PspnBubblePopGameClickCooldown
    {
        get
        {
            string bubblePopData = Runtime.BubblePopData;

            if (bubblePopData != "")
            {
                pspnBubblePopGameClickCooldown = Convert.ToInt32(bubblePopData.Split(':')[8]);
            }
            return pspnBubblePopGameClickCooldown;
        }
    }

    /// <summary>
    /// Section 9. Load copies it into showVideoCheck when the stored value is the -1 marker.
    /// </summary>
    public static int PspnBubblePopW2eCheckState
    {
        get
        {
            string bubblePopData = Runtime.BubblePopData;

            if (bubblePopData != "")
            {
                pspnBubblePopW2eCheckState = Convert.ToInt32(bubblePopData.Split(':')[9]);
            }

            return pspnBubblePopW2eCheckState;
        }
    }

    /// <summary>
    /// Section 10. Triggers multiplies it by Game.GetMedianMove, and -1 means the kind doesn't use
    /// the move trigger.
    /// </summary>
    public static List<double> PspnBubblePopTriggerMoveNumberToday
    {
        get
        {
            // Only variants 3 and 4 fill this list. Triggers and Eligibilities index these lists
            // and are reached from CanShowBubblePopAnimation only on the variant 3 and 4 path.
            if ((pspnBubblePopTriggerMoveNumberToday.Count == 0) && (Experiments.BubblePop == 3 || Experiments.BubblePop == 4))
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    string[] values = bubblePopData.Split(':')[10].Split(VALUES_DELIM);
                    for (int i = 0; i < values.Length; i++)
                        pspnBubblePopTriggerMoveNumberToday.Add(Convert.ToDouble(values[i]));
                }
                else
                {
                    var tempList = new List<double>();
                    tempList.Add(10);
                    tempList.Add(10);
                    tempList.Add(10);
                    tempList.Add(10);
                    tempList.Add(10);

                    pspnBubblePopTriggerMoveNumberToday = tempList;
                }
            }

            return pspnBubblePopTriggerMoveNumberToday;
        }
    }

    /// <summary>
    /// Section 11. A value other than -1 fires Triggers for a kind whose move trigger is -1, and
    /// that is the only case that sets timeBasedTrigger to true.
    /// </summary>
    public static List<int> PspnBubblePopTimeBasedTrigger
    {
        get
        {
            if ((pspnBubblePopTimeBasedTrigger.Count == 0) && (Experiments.BubblePop == 3 || Experiments.BubblePop == 4))
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    string[] values = bubblePopData.Split(':')[11].Split(VALUES_DELIM);
                    for (int i = 0; i < values.Length; i++)
                        pspnBubblePopTimeBasedTrigger.Add(Convert.ToInt32(values[i]));
                }
                else
                {
                    var tempList = new List<int>();
                    tempList.Add(5);
                    tempList.Add(3);
                    tempList.Add(1);

                    tempList.Add(5);
                    tempList.Add(5);

                    pspnBubblePopTimeBasedTrigger = tempList;
                }
            }

            return pspnBubblePopTimeBasedTrigger;
        }
    }

    /// <summary>
    /// Section 12 gives the whole days without a bubble of this kind after which Triggers fires.
    /// </summary>
    public static List<int> PspnBubblePopTriggerNoBubble
    {
        get
        {
            if ((pspnBubblePopTriggerNoBubble.Count == 0) && (Experiments.BubblePop == 3 || Experiments.BubblePop == 4))
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    string[] values = bubblePopData.Split(':')[12].Split(VALUES_DELIM);
                    for (int i = 0; i < values.Length; i++)
                        pspnBubblePopTriggerNoBubble.Add(Convert.ToInt32(values[i]));
                }
                else
                {
                    var tempList = new List<int>();
                    tempList.Add(5);
                    tempList.Add(3);
                    tempList.Add(1);

                    tempList.Add(5);
                    tempList.Add(5);

                    pspnBubblePopTriggerNoBubble = tempList;
                }
            }

            return pspnBubblePopTriggerNoBubble;
        }
    }

    /// <summary>
    /// Section 13 gives the day gap Eligibilities requires between two bubbles of the same kind. A
    /// value of 0 switches the rule off.
    /// </summary>
    public static List<int> PspnBubblePopDayGapForSameKind
    {
        get
        {
            if ((pspnBubblePopDayGapForSameKind.Count == 0) && (Experiments.BubblePop == 3 || Experiments.BubblePop == 4))
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    string[] values = bubblePopData.Split(':')[13].Split(VALUES_DELIM);
                    for (int i = 0; i < values.Length; i++)
                        pspnBubblePopDayGapForSameKind.Add(Convert.ToInt32(values[i]));
                }
                else
                {
                    var tempList = new List<int>();
                    tempList.Add(5);
                    tempList.Add(3);
                    tempList.Add(1);

                    tempList.Add(5);
                    tempList.Add(5);

                    pspnBubblePopDayGapForSameKind = tempList;
                }
            }

            return pspnBubblePopDayGapForSameKind;
        }
    }

    /// <summary>
    /// Section 14. It is compared with the per-kind counter in cooldownBubbleVal once the kind has
    /// been seen today.
    /// </summary>
    public static List<int> PspnBubblePopTotalBubblesOfEachType
    {
        get
        {
            if ((pspnBubblePopTotalBubblesOfEachType.Count == 0) && (Experiments.BubblePop == 3 || Experiments.BubblePop == 4))
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    string[] values = bubblePopData.Split(':')[14].Split(VALUES_DELIM);
                    for (int i = 0; i < values.Length; i++)
                        pspnBubblePopTotalBubblesOfEachType.Add(Convert.ToInt32(values[i]));
                }
                else
                {
                    var tempList = new List<int>();
                    tempList.Add(5);
                    tempList.Add(3);
                    tempList.Add(1);

                    tempList.Add(5);
                    tempList.Add(5);

                    pspnBubblePopTotalBubblesOfEachType = tempList;
                }
            }

            return pspnBubblePopTotalBubblesOfEachType;
        }
    }

    /// <summary>
    /// Scalars from section 15 on follow one rule: they are re-parsed on each get in variants 3 and
    /// 4, and otherwise the field value is returned unchanged.
    /// </summary>
    public static int PspnBubblePopSoundSwitch
    {
        get
        {
            if (Experiments.BubblePop == 3 || Experiments.BubblePop == 4)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    pspnBubblePopSoundSwitch = Convert.ToInt32(bubblePopData.Split(':')[15]);
                }
            }

            return pspnBubblePopSoundSwitch;
        }
    }

    /// <summary>
    /// Section 16. Triggers fires the IAP bubble while Economy.TotalCash is at or below this value,
    /// which is 100 by default.
    /// </summary>
    public static int PspnBubblePopMinimumBalance
    {
        get
        {
            if (Experiments.BubblePop == 3 || Experiments.BubblePop == 4)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    pspnBubblePopMinimumBalance = Convert.ToInt32(bubblePopData.Split(':')[16]);
                }
            }

            return pspnBubblePopMinimumBalance;
        }
    }

    /// <summary>
    /// Section 17 gives the days since the last IAP bubble after which Triggers fires it again.
    /// </summary>
    public static int PspnBubblePopTriggerDaysIap
    {
        get
        {
            if (Experiments.BubblePop == 3 || Experiments.BubblePop == 4)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    pspnBubblePopTriggerDaysIap = Convert.ToInt32(bubblePopData.Split(':')[17]);
                }
            }

            return pspnBubblePopTriggerDaysIap;
        }
    }

    /// <summary>
    /// Section 18 gives the whole days after an IAP package purchase during which Eligibilities
    /// withholds the IAP bubble.
    /// </summary>
    public static int PspnBubblePopMinimumDaysForIapPackage
    {
        get
        {
            if (Experiments.BubblePop == 3 || Experiments.BubblePop == 4)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    pspnBubblePopMinimumDaysForIapPackage = Convert.ToInt32(bubblePopData.Split(':')[18]);
                }
            }

            return pspnBubblePopMinimumDaysForIapPackage;
        }
    }

    public static int PspnBubblePopForLowEngagedUsers
    {
        get
        {
            if (Experiments.BubblePop == 3 || Experiments.BubblePop == 4)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    pspnBubblePopForLowEngagedUsers = Convert.ToInt32(bubblePopData.Split(':')[19]);
                }
            }

            return pspnBubblePopForLowEngagedUsers;
        }
    }

    /// <summary>
    /// Section 20, parsed as doubles and cached like the other lists.
    /// </summary>
    public static List<double> PspnBubblePopRewardMultipleForLowEngaged
    {
        get
        {
            if ((pspnBubblePopRewardMultipleForLowEngaged.Count == 0) && (Experiments.BubblePop == 3 || Experiments.BubblePop == 4))
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    string[] values = bubblePopData.Split(':')[20].Split(VALUES_DELIM);
                    for (int i = 0; i < values.Length; i++)
                        pspnBubblePopRewardMultipleForLowEngaged.Add(Convert.ToDouble(values[i]));
                }
                else
                {
                    var tempList = new List<double>();
                    tempList.Add(5);
                    tempList.Add(3);
                    tempList.Add(1);

                    tempList.Add(5);

                    pspnBubblePopRewardMultipleForLowEngaged = tempList;
                }
            }

            return pspnBubblePopRewardMultipleForLowEngaged;
        }
    }

    /// <summary>
    /// Section 21 sets how many sorted AdWall quests GetGameIdToShow and CheckAndResetViewCooldowns
    /// scan outside variants 1 and 2. The default 0 scans none.
    /// </summary>
    public static int PspnBubblePopXpromoTopGames
    {
        get
        {
            if (Experiments.BubblePop == 3 || Experiments.BubblePop == 4)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    pspnBubblePopXpromoTopGames = Convert.ToInt32(bubblePopData.Split(':')[21]);
                }
            }

            return pspnBubblePopXpromoTopGames;
        }
    }

    public static int PspnBubblePopDxDays
    {
        get
        {
            if (Experiments.BubblePop == 3 || Experiments.BubblePop == 4)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    pspnBubblePopDxDays = Convert.ToInt32(bubblePopData.Split(':')[22]);
                }
            }

            return pspnBubblePopDxDays;
        }
    }

    public static int PspnBubblePopDxRewardMultiplier
    {
        get
        {
            if (Experiments.BubblePop == 3 || Experiments.BubblePop == 4)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    pspnBubblePopDxRewardMultiplier = Convert.ToInt32(bubblePopData.Split(':')[23]);
                }
            }

            return pspnBubblePopDxRewardMultiplier;
        }
    }

    public static int PspnBubblePopMaxCapIap
    {
        get
        {
            if (Experiments.BubblePop == 3 || Experiments.BubblePop == 4)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    pspnBubblePopMaxCapIap = Convert.ToInt32(bubblePopData.Split(':')[24]);
                }
            }

            return pspnBubblePopMaxCapIap;
        }
    }

    /// <summary>
    /// Section 25 is the limit that ProdIdForIapPackage compares totalSameIapPackageShow against.
    /// </summary>
    public static int PspnBubblePopMaxIapSamePackageSurfacings
    {
        get
        {
            if (Experiments.BubblePop == 3 || Experiments.BubblePop == 4)
            {
                string bubblePopData = Runtime.BubblePopData;

                if (bubblePopData != "")
                {
                    pspnBubblePopMaxIapSamePackageSurfacings = Convert.ToInt32(bubblePopData.Split(':')[25]);
                }
            }

            return pspnBubblePopMaxIapSamePackageSurfacings;
        }
    }

    #endregion
    #region DATA_GRAB
    /// <summary>
    /// The %QTY% placeholders are replaced with a coin amount before display, as
    /// CheckAndGrantRewardsForXpromoInstall does with XPROMO_TOASTER_TEXT.
    /// </summary>
    public const string XPROMO_POPUP_SUBTITLE_TEXT = "You earned         %QTY% coins";
    public const string XPROMO_POPUP_RIBBON_TEXT = "Earn\t      %QTY% Coins";
    public const string XPROMO_POPUP_GAME_TEXT = "Install and play ";

    public const string REWARD_TOASTER_TEXT = "Congratulations! You have earned %QTY% coins";
    public const string XPROMO_TOASTER_TEXT = "You earned %QTY% coins for installing a new game!";
    public const double PAYER_REWARD = 0.7;
    /// <summary>
    /// Bubble indexes. They index every per-bubble setting list and the cooldownBubbleVal counters,
    /// and they are the values stored in Bubble.index.
    /// </summary>
    public const int COIN_BUBBLE = 0;
    public const int W2E_BUBBLE = 1;
    public const int XPROMO_BUBBLE = 2;
    public const int IAP_BUBBLE = 3;
    /// <summary>The bubble indexes above by name, as CanShowBubblePopAnimation and Bubble.index take them.</summary>
    public static class BubblePopTrigger
    {
        public const int Coin = COIN_BUBBLE, W2E = W2E_BUBBLE, XPromo = XPROMO_BUBBLE, Iap = IAP_BUBBLE;
    }
    /// <summary>Experiments.BubblePop values of the time-based bubble variants.</summary>
    public enum BubblePopVariant { Variant3 = 3, Variant4 = 4 }
    /// <summary>
    /// Days since install that the IAP bubble needs in both Triggers and Eligibilities.
    /// </summary>
    public const int MIN_TEN_DAYS = 10;

    /// <summary>
    /// Separates values within one colon-separated section of Runtime.BubblePopData.
    /// </summary>
    const char VALUES_DELIM = '$';
    /// <summary>
    /// File name passed to Util.LoadTextFromFile and Util.WriteTextToFile.
    /// </summary>
    const string FILE_BUBBLE_POP = "bubblepop.dat";
    public static string TRACK_TRIGGER;
    public static string TRACK_ELIGIBILITY;

    // all non fetchable attributes must be public static

    public static bool timeBasedTrigger = false;
    public static int totalInstalledGames = 0;

    /// <summary>
    /// The value -1 marks it as unset, and Load then takes PspnBubblePopW2eCheckState instead.
    /// </summary>
    public static long showVideoCheck = -1L;

    /// <summary>
    /// Timestamps from PSUtil.GetCurrentTimestamp, where 0 means never seen. Triggers and
    /// Eligibilities treat 0 specially.
    /// </summary>
    public static long lastCoinBubbleSeenAt = 0L;
    public static long lastw2eBubbleSeenAt = 0L;
    public static long lastXpromoBubbleSeenAt = 0L;
    public static long lastW2ePopupSeenAt = 0L;

    public static long lastIapBubbleSeenAt = 0L;

    /// <summary>
    /// Views per kind on lastDayOfBubbleView. They are zeroed when the day since install changes.
    /// </summary>
    public static int xpromoBubbleSeenInDay = 0;
    public static int w2eBubbleSeenInDay = 0;
    public static int coinBubbleSeenInDay = 0;

    public static int iapBubbleSeenInDay = 0;

    public static int lastDayOfBubbleView = 0;

    /// <summary>
    /// Compared with PspnBubblePopMaxIapSamePackageSurfacings in ProdIdForIapPackage, which only
    /// ever resets it.
    /// </summary>
    public static int totalSameIapPackageShow = 0;

    /// <summary>
    /// Per-game counters keyed by the game host id as a string. Each entry holds "views" and
    /// "clicks".
    /// </summary>
    public static JSONObject xpromoGameShowCooldowns = new JSONObject();
    /// <summary>
    /// Pending install rewards keyed by game id. Each entry holds "questId" and "reward" until
    /// CheckAndGrantRewardsForXpromoInstall consumes it.
    /// </summary>
    public static JSONObject xpromoGameClicks = new JSONObject();

    /// <summary>
    /// Four comma-separated counters, one per bubble index. SetBubbleCooldown zeroes the chosen
    /// kind and adds one to the others, so each counter tracks how many other-kind settings
    /// happened since that kind was last set.
    /// </summary>
    static string cooldownBubbleVal = "0,0,0,0";

    public static Sprite gameIcon;
    public static Sprite gameCreative;
    /// <summary>
    /// The value -1 means no xpromo game qualifies. GetGameIdToShow sets it, and
    /// CanShowBubblePopAnimation resets it before each search.
    /// </summary>
    public static int gameIdToShow = -1;
    public static string questIdToShow = "noQuest";

    /// <summary>
    /// Move threshold computed by the most recent Triggers call.
    /// </summary>
    static int moveNumberToday = 0;

    /// <summary>
    /// Created lazily in GetCreativeForGame.
    /// </summary>
    static Dictionary<string, Sprite> xpromoCreatives;

    /// <summary>
    /// GetGameIdToShow sets this for each candidate it inspects, so it can name a game that was
    /// then skipped for lacking a creative.
    /// </summary>
    public static string gameIconName;
    public static string gameCreativeName;

    // method will load the file for BubblePopDataManager object and populate the properties
    public static void Load()
    {
        // A read failure is logged and leaves fileContent empty. The method then returns early,
        // and every field keeps its current value.
        string fileContent = string.Empty;
        try
        {
            fileContent = Util.LoadTextFromFile(FILE_BUBBLE_POP, true);
        }
        catch (Exception e)
        {
            Debug.LogError("Could not load contents from bubble pop file : " + e.Message);
        }

        if (string.IsNullOrEmpty(fileContent))
            return;

        JSONObject jsonObject = new JSONObject(fileContent);

        // These keys are read without a HasField check, so a stored file is expected to contain
        // them.
        showVideoCheck = jsonObject.GetField("svc").i;

        lastCoinBubbleSeenAt = jsonObject.GetField("lcbsa").i;
        lastw2eBubbleSeenAt = jsonObject.GetField("lwbsa").i;
        lastXpromoBubbleSeenAt = jsonObject.GetField("lxbsa").i;
        lastW2ePopupSeenAt = jsonObject.GetField("lwpsa").i;

        coinBubbleSeenInDay = (int)jsonObject.GetField("cbsid").i;
        w2eBubbleSeenInDay = (int)jsonObject.GetField("wbsid").i;
        xpromoBubbleSeenInDay = (int)jsonObject.GetField("xbsid").i;
        lastDayOfBubbleView = (int)jsonObject.GetField("ldobv").i;

        // Keys checked with HasField may be absent from a stored file, in which case the fields
        // keep their current values.
        if(jsonObject.HasField("ibsid"))
            iapBubbleSeenInDay = (int)jsonObject.GetField("ibsid").i;

        if (jsonObject.HasField("libsa"))
            lastIapBubbleSeenAt = jsonObject.GetField("libsa").i;

        if (jsonObject.HasField("cdbv"))
            cooldownBubbleVal = jsonObject.GetField("cdbv").str;

        // The stored xpromo objects replace the in-memory ones outright rather than merging with
        // them.
        xpromoGameShowCooldowns = jsonObject.GetField("xgscd");
        xpromoGameClicks = jsonObject.GetField("xgc");

        if (jsonObject.HasField("tsips"))
            totalSameIapPackageShow = (int)jsonObject.GetField("tsips").i;

        // The -1 marker is replaced by section 9 of the settings, or by the field's default 0 when
        // the settings string is empty.
        if (showVideoCheck == -1)
            showVideoCheck = PspnBubblePopW2eCheckState;
    }

    // method will save the file for BubblePopDataManager object with current properties
    public static void Save()
    {
        // Writes every field Load reads, under the same short keys, and replaces the whole file.
        var jsonObj = new JSONObject();

        jsonObj.AddField("svc", showVideoCheck);

        jsonObj.AddField("lcbsa", lastCoinBubbleSeenAt);
        jsonObj.AddField("lwbsa", lastw2eBubbleSeenAt);
        jsonObj.AddField("lxbsa", lastXpromoBubbleSeenAt);
        jsonObj.AddField("lwpsa", lastW2ePopupSeenAt);
        jsonObj.AddField("cbsid", coinBubbleSeenInDay);
        jsonObj.AddField("wbsid", w2eBubbleSeenInDay);
        jsonObj.AddField("xbsid", xpromoBubbleSeenInDay);
        jsonObj.AddField("ldobv", lastDayOfBubbleView);
        jsonObj.AddField("xgscd", xpromoGameShowCooldowns);
        jsonObj.AddField("xgc", xpromoGameClicks);

        jsonObj.AddField("ibsid", iapBubbleSeenInDay);
        jsonObj.AddField("libsa", lastIapBubbleSeenAt);

        jsonObj.AddField("tsips", totalSameIapPackageShow);

        jsonObj.AddField("cdbv", cooldownBubbleVal);

        Util.WriteTextToFile(FILE_BUBBLE_POP, jsonObj.Print());
    }

    #endregion

    #region CAN_SHOW_ANIMATION_CHECK
    /// <summary>
    /// Returns whether a bubble may show and, when true, stores its kind in Bubble.index. Variant
    /// 0, an inactive quest center, a popup on the top tweened screen or a visible notification all
    /// block it. Variants 1 and 2 also need the gameboard on top and a hidden chat suggestions box.
    /// bubbleIndexToCheck is only used on the variant 3 and 4 path.
    /// </summary>
    public static bool CanShowBubblePopAnimation(int bubbleIndexToCheck = -1)
    {
        if (Experiments.BubblePop == 0 || !Quests.IsQuestCenterActive)
            return false;

        if ((Experiments.BubblePop == 1 || Experiments.BubblePop == 2) && 
            (!PSScreenManager.IsTopBaseScreenOfType(typeof(GameboardScreen))
            || (GameController.data != null && GameController.data.chatSuggestionsBox.activeSelf)))
            return false;

        var topMostScreen = PSScreenManager.GetTopMostTweenedScreen();
        if(topMostScreen != null && topMostScreen.Popups != null && topMostScreen.Popups.Count > 0)
            return false;

        // responseTimeNotif panel scenario
        if (NotifPanel.instance.SocialQuestNotifInView
            || NotifPanel.instance.LeaderboardNotifInView || NotifPanel.instance.ResponseTimeNotifInView)
            return false;

        int currentDay = Util.GetDaysSinceInstall();

        // Counts from an earlier day are zeroed here, but only UpdateDataAfterBubbleView moves
        // lastDayOfBubbleView on. This reset therefore repeats on each check until a view is
        // recorded.
        if (lastDayOfBubbleView != currentDay)
        {
            coinBubbleSeenInDay = 0;
            w2eBubbleSeenInDay = 0;
            xpromoBubbleSeenInDay = 0;
            iapBubbleSeenInDay = 0;
        }

        // The locals from here to userLabel feed only the variant 1 and 2 branch below.
        List<double> cooldowns = PspnBubblePopCooldown;
        long maxTimestamp = Math.Max(lastCoinBubbleSeenAt,
            Math.Max(lastw2eBubbleSeenAt, lastXpromoBubbleSeenAt));

        int maxCount = coinBubbleSeenInDay + w2eBubbleSeenInDay + xpromoBubbleSeenInDay;
        int days = Util.GetDaysSinceInstall();
        List<int> counts = PspnBubblePopCountPerDay;
        int userLabel = Game.IsPayer ? 1 : 0;

        // The cooldown reset runs before the search, so that when every candidate has hit its
        // limits the cleared cache lets GetGameIdToShow find one again. gameIdToShow is set to -1
        // first because GetGameIdToShow leaves it unchanged when nothing qualifies.
        CheckAndResetViewCooldowns();
        gameIdToShow = -1;
        GetGameIdToShow();
        Debug.LogWarning("ids fetched :: " + gameIdToShow);

        if(Experiments.BubblePop == 3 || Experiments.BubblePop == 4)
        {
            return ShowBubblePopAnimation(bubbleIndexToCheck);
        }
        else
        {
            // Shared gate for all kinds. With cooldowns[3] = 1 and the last bubble at T, checks
            // pass from T + 3600 on, and only while fewer than counts[3] bubbles were seen today.
            if (PSUtil.GetCurrentTimestamp() >= maxTimestamp + cooldowns[3] * 60 * 60 && maxCount < counts[3])
            {
                // Kinds are tried in the order xpromo, W2E, coin. Xpromo also needs a found game
                // and at least PspnBubblePopXpromoRank - 1 views today, so a rank of 3 needs 2.
                if (PspnBubblePopMinDaysToShow[2] != -1 && days >= PspnBubblePopMinDaysToShow[2] 
                    && xpromoBubbleSeenInDay < counts[2] 
                    && PSUtil.GetCurrentTimestamp() >= lastXpromoBubbleSeenAt + cooldowns[2] * 60*60
                    && (userLabel == 0 || (userLabel == 1 && PspnBubblePopShowToPayer[2] == 1))
                    && maxCount >=  PspnBubblePopXpromoRank - 1
                    && gameIdToShow != -1)
                {
                    Bubble.index = XPROMO_BUBBLE;
                    return true;
                }
                else if (PspnBubblePopMinDaysToShow[1] != -1 && days >= PspnBubblePopMinDaysToShow[1] 
                    && w2eBubbleSeenInDay < counts[1]
                    && PSUtil.GetCurrentTimestamp() >= lastw2eBubbleSeenAt + cooldowns[1] * 60 * 60
                    && !Subscriptions.IsSubscriptionActive()
                    && (userLabel == 0 || (userLabel == 1 && PspnBubblePopShowToPayer[1] == 1))
                    && PowerupManager.CheckIfPowerupsUnlocked()
                    && (AdNetwork.IsVideoAdLoaded() || AdNetwork.IsVideoInterstitialLoaded() 
                    || AdNetwork.IsStaticInterstitialLoaded()))
                {
                    // W2E is chosen only with no active subscription, powerups unlocked and at
                    // least one of the three ad types loaded.
                    Bubble.index = W2E_BUBBLE;
                    return true;
                }
                else if (PspnBubblePopMinDaysToShow[0] != -1 && days >= PspnBubblePopMinDaysToShow[0]
                    && coinBubbleSeenInDay < counts[0]
                    && PSUtil.GetCurrentTimestamp() >= lastCoinBubbleSeenAt + cooldowns[0] * 60 * 60
                    && (userLabel == 0 || (userLabel == 1 && PspnBubblePopShowToPayer[0] == 1))
                    )
                {
                    // Coin needs only its day, count, cooldown and payer checks.
                    Bubble.index = COIN_BUBBLE;
                    return true;
                }
            }
            // Also reached when the shared cooldown or the daily cap blocks every kind.
            return false;
        }
    }

    // COIN-BUBBLE or W2E-BUBBLE or XPROMO or IAP
    public static void UpdateDataAfterBubbleView(int index)
    {
        // The day is rolled over before counting, so the first view on a new day counts as 1.
        // Indexes outside 0 to 3 only roll the day. Nothing is written to disk here.
        int currentDay = Util.GetDaysSinceInstall();

        if (lastDayOfBubbleView != currentDay)
        {
            lastDayOfBubbleView = currentDay;
            coinBubbleSeenInDay = 0;
            w2eBubbleSeenInDay = 0;
            xpromoBubbleSeenInDay = 0;
            iapBubbleSeenInDay = 0;
        }

        // COIN
        if (index == 0)
        {
            lastCoinBubbleSeenAt = PSUtil.GetCurrentTimestamp();
            coinBubbleSeenInDay += 1;
        }
        // W2E
        else if (index == 1)
        {
            lastw2eBubbleSeenAt = PSUtil.GetCurrentTimestamp();
            w2eBubbleSeenInDay += 1;
        }
        // XPROMO
        else if (index == 2)
        {
            lastXpromoBubbleSeenAt = PSUtil.GetCurrentTimestamp();
            xpromoBubbleSeenInDay += 1;
        }
        // IAP
        else if (index == 3)
        {
            lastIapBubbleSeenAt = PSUtil.GetCurrentTimestamp();
            iapBubbleSeenInDay += 1;
        }
    }

    /// <summary>
    /// Only stamps the time and leaves all bubble counters untouched.
    /// </summary>
    public static void UpdateDataAfterW2ePopupView()
    {
        lastW2ePopupSeenAt = PSUtil.GetCurrentTimestamp();
    }

    /// <summary>
    /// Clears the coin, W2E and xpromo timestamps, the day and all daily counts, the game view
    /// cache and the per-kind counters. lastIapBubbleSeenAt, lastW2ePopupSeenAt, xpromoGameClicks,
    /// showVideoCheck and totalSameIapPackageShow keep their values.
    /// </summary>
    public static void ResetData()
    {
        lastCoinBubbleSeenAt = 0;
        lastw2eBubbleSeenAt = 0;
        lastXpromoBubbleSeenAt = 0;
        lastDayOfBubbleView = 0;
        coinBubbleSeenInDay = 0;
        w2eBubbleSeenInDay = 0;
        xpromoBubbleSeenInDay = 0;
        iapBubbleSeenInDay = 0;
        xpromoGameShowCooldowns = new JSONObject();
        cooldownBubbleVal = "0,0,0,0";
    }


    /// <summary>
    /// True once a game's views reach PspnBubblePopGameViewCooldown or its clicks reach
    /// PspnBubblePopGameClickCooldown. With the defaults 2 and 1, a second view or a first click is
    /// enough. A game with no entry returns false.
    /// </summary>
    public static bool IsGameViewOrClickCooldownReached(int gameId)
    {
        if (xpromoGameShowCooldowns.HasField(gameId.ToString()))
        {
            var cache = xpromoGameShowCooldowns.GetField(gameId.ToString());
            int views = (int)cache.GetField("views").i;
            int clicks = (int)cache.GetField("clicks").i;

            if (views >= PspnBubblePopGameViewCooldown
                || clicks >= PspnBubblePopGameClickCooldown)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Reads the game's existing entry, adds one view and stores the entry back under the same key.
    /// The entry is looked up here, not created.
    /// </summary>
    public static void IncrementGameViewCount(int gameId)
    {
        var cache = xpromoGameShowCooldowns.GetField(gameId.ToString());
        int count = (int)cache.GetField("views").i;
        ++count;

        cache.SetField("views", count);
        xpromoGameShowCooldowns.SetField(gameId.ToString(), cache);
    }

    /// <summary>
    /// Same read, increment and store as IncrementGameViewCount, but for the "clicks" counter.
    /// </summary>
    private static void IncrementGameClickCount(int gameId)
    {
        var cache = xpromoGameShowCooldowns.GetField(gameId.ToString());
        int count = (int)cache.GetField("clicks").i;
        ++count;

        cache.SetField("clicks", count);
        xpromoGameShowCooldowns.SetField(gameId.ToString(), cache);
    }


    /// <summary>
    /// Does nothing unless the game already has a view entry. Otherwise it marks related quests
    /// started, counts a click and records the quest and coin reward for
    /// CheckAndGrantRewardsForXpromoInstall, replacing any earlier record for that game.
    /// </summary>
    public static void UpdateDataAfterGameClicked(int gameId, string questId, int rewardCoins)
    {
        if (!xpromoGameShowCooldowns.HasField(gameId.ToString()))
            return;

        // first make the quests taking this as backgroundQuest and then claim su quest
        QuestsWrapper.MakeRelatedQuestsStatusStarted(questId);

        // add click information
        IncrementGameClickCount(gameId);

        // save the reward info
        var cache = new JSONObject();
        cache.AddField("questId", questId);
        cache.AddField("reward", rewardCoins);
        xpromoGameClicks.SetField(gameId.ToString(), cache);
    }


    /// <summary>
    /// Runs only when the game list, gameboard or xpromo bubble popup screen is on top. It grants
    /// the recorded coins for a clicked game that is now installed, unless its quest status is "3",
    /// and drops that game's record. It stops after the first grant, so at most one reward is
    /// granted per call. Returns whether coins were granted.
    /// </summary>
    public static bool CheckAndGrantRewardsForXpromoInstall()
    {
        if(!PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2))
            && !PSScreenManager.IsTopBaseScreenOfType(typeof(GameboardScreen))
            && !PSScreenManager.IsTopBaseScreenOfType(typeof(xpromoBubblePopup)))
        {
            return false;
        }
        
        if (PSUtil.IsJsonObjectNull(xpromoGameClicks))
            return false;

        bool granted = false;
        var removal = new List<string>();

        foreach(string gameId in xpromoGameClicks.keys)
        {
            int gameIdInt = Convert.ToInt32(gameId);
            // Games not yet installed keep their record for a later call.
            if (!XpromoUtil.IsGameInstalled(gameIdInt))
                continue;

            var reward = xpromoGameClicks.GetField(gameId);
            string questId = reward.GetField("questId").str;

            string questStatus = QuestsWrapper.GetStatusOfQuest(questId);
            // A status of "3" skips the grant, but the record is still removed below.
            if (questStatus != "3")
            {
                Track.TrackCounter("xpromo", questId, "", "bubble_pop", "claim", "", "", "", "");
                long value = reward.GetField("reward").i;

                Track.TrackCounter("cash", "earn", "bubble_xpromo",
                    "", Economy.TotalCash.ToString(), value.ToString(), "", "", "");

                // Toast
                UIController.instance.ShowCoinToaster(XPROMO_TOASTER_TEXT.Replace("%QTY%", value.ToString()),
                    CoinToaster.Type.COINS, 4f, false, false);
                Economy.AddCash(Convert.ToInt32(value));
                granted = true;

                QuestsWrapper.MakeRelatedQuestsStatusClaimed(questId);

                // authorize bot gift
                XpromoUtil.PostXpromoRewardGranted();
            }

            // Removals are collected and applied after the loop, so the key collection isn't
            // changed while it is being enumerated.
            removal.Add(gameId);

            if (granted)
                break;            
        }

        // clear the entries from click cooldown
        foreach (var x in removal)
            xpromoGameClicks.RemoveField(x);

        return granted;
    }

    /// <summary>
    /// Returns the cached sprite, or null when the name is unknown. The map is created on first
    /// use.
    /// </summary>
    public static Sprite GetCreativeForGame(string creativeName)
    {
        if (xpromoCreatives == null)
            xpromoCreatives = new Dictionary<string, Sprite>();

        Sprite icon = null;
        if(xpromoCreatives.ContainsKey(creativeName))
            icon = xpromoCreatives[creativeName];

        return icon;
    }

    /// <summary>
    /// The map is only created by GetCreativeForGame, so a lookup has to run before the first add.
    /// A duplicate name is logged and the existing sprite is kept.
    /// </summary>
    public static void AddCreativeToMap(string creativeName, Sprite icon)
    {
        if(xpromoCreatives.ContainsKey(creativeName))
        {
            Debug.LogError("Icon already exists in map.");
            return;
        }

        xpromoCreatives.Add(creativeName, icon);
    }

    /// <summary>
    /// Stores the host id, campaign id and creative name of the first game, by sorted quest id
    /// among the first topGames quests, that is eligible for xpromo, under its view and click
    /// limits and has a "bubblePop_creative" creative. Variants 1 and 2 scan every quest; others
    /// scan PspnBubblePopXpromoTopGames. If none qualifies, those fields keep their previous
    /// values.
    /// </summary>
    public static void GetGameIdToShow()
    {
        var allGames = Quests.AdWallQuests;
        var gameIds = allGames.Keys.ToList();
        gameIds.Sort();
        List<string> removal = new List<string>();

        int topGames;
        if (Experiments.BubblePop == 1 || Experiments.BubblePop == 2)
        {
            topGames = gameIds.Count;
        }
        else
        {
            topGames = PspnBubblePopXpromoTopGames;
        }

        // Counts installed games over all quests, not only the top ones, and adds them to
        // totalInstalledGames.
        for (var i = 0; i < gameIds.Count; ++i)
        {
            var questId = gameIds[i];
            var cache = allGames[questId];
            var gameHostId = cache.GameHost;

            if (XpromoUtil.IsGameInstalled(gameHostId))
                ++totalInstalledGames;
        }

        for (var c = 0; c < topGames && c < gameIds.Count; ++c)
        {
            var questId = gameIds[c];
            var cache = allGames[questId];
            var gameHostId = cache.GameHost;
            string campaignId = cache.Id;

            // Candidates are skipped in order until one passes eligibility, the cooldown check and
            // the creative check.
            if (!XpromoUtil.IsGameEligibleForXpromo(gameHostId, campaignId))
                continue;

            if (IsGameViewOrClickCooldownReached(gameHostId))
                continue;

            // icons download at run time - no pre-saved name
            gameIconName = "icon_" + gameHostId + ".png";

            var creative = cache.Creatives;
            // The creatives string is split into a key/value map using ':' and ',' as delimiters.
            var creativeMap = PSUtil.ConvertStringToStringDictionary(creative, ":", ",");

            if(creativeMap.ContainsKey("bubblePop_creative"))
            {
                gameCreativeName = creativeMap["bubblePop_creative"];
                gameIdToShow = gameHostId;
                questIdToShow = campaignId;
                return;
            }
        }
    }

    /// <summary>
    /// Clears xpromoGameShowCooldowns when no game among the first topGames sorted quests is
    /// eligible, has a "bubblePop_creative" creative and is still under its limits, so the rotation
    /// starts over. An empty quest list or a topGames of 0 also clears it. Candidates follow the
    /// same rules as in GetGameIdToShow.
    /// </summary>
    public static void CheckAndResetViewCooldowns()
    {
        var allGames = Quests.AdWallQuests;
        var gameIds = allGames.Keys.ToList();
        gameIds.Sort();

        bool resetCache = true;

        int topGames;
        if (Experiments.BubblePop == 1 || Experiments.BubblePop == 2)
        {
            topGames = gameIds.Count;
        }
        else
        {
            topGames = PspnBubblePopXpromoTopGames;
        }

        for (var c = 0; c < topGames && c < gameIds.Count; ++c)
        {
            var questId = gameIds[c];
            var cache = allGames[questId];
            var gameHostId = cache.GameHost;
            var campaignId = cache.Id;
            var creative = cache.Creatives;
            var creativeMap = PSUtil.ConvertStringToStringDictionary(creative, ":", ",");

            if (XpromoUtil.IsGameEligibleForXpromo(gameHostId, campaignId) && creativeMap.ContainsKey("bubblePop_creative"))
            {
                if(!IsGameViewOrClickCooldownReached(gameHostId))
                {
                    resetCache = false;
                    break;
                }
            }
        }

        if (resetCache)
            xpromoGameShowCooldowns = new JSONObject();
    }

    /// <summary>
    /// Checks, in order, whether bubbleIndex is prompted now: moves today above the move threshold,
    /// a time-based trigger when the move trigger is -1, days since this kind was seen, low cash
    /// for IAP, and days since the last IAP bubble for IAP. The first hit returns true, and only
    /// the time-based case sets timeBasedTrigger to true.
    /// </summary>
    public static bool Triggers(int bubbleIndex)
    {
        // A multiplier of 10 with a median move of 3.4 gives floor(34) = 34, so more than 34 moves
        // today are needed. A -1 multiplier gives a negative threshold, which is why the check
        // below also tests for -1.
        moveNumberToday = (int)Math.Floor(PspnBubblePopTriggerMoveNumberToday[bubbleIndex] * Game.GetMedianMove());

        long lastBubbleSeenAt;

        if (bubbleIndex == COIN_BUBBLE)
            lastBubbleSeenAt = lastCoinBubbleSeenAt;
        else if (bubbleIndex == W2E_BUBBLE)
            lastBubbleSeenAt = lastw2eBubbleSeenAt;
        else if (bubbleIndex == XPROMO_BUBBLE)
            lastBubbleSeenAt = lastXpromoBubbleSeenAt;
        else
            lastBubbleSeenAt = lastIapBubbleSeenAt;

        // Whole days come from integer division of seconds. A kind never seen has timestamp 0,
        // giving the full timestamp in days, so the no-bubble trigger fires for it.
        int dayDifferenceForTrigger = (int)((PSUtil.GetCurrentTimestamp() - lastBubbleSeenAt) / 86400);
        int dayDifferenceFromLastIap = (int)((PSUtil.GetCurrentTimestamp() - lastIapBubbleSeenAt) / 86400);

        if (moveNumberToday < Game.MovesPlayedToday
            && !(PspnBubblePopTriggerMoveNumberToday[bubbleIndex] == -1))
        {
            timeBasedTrigger = false;
            return true;
        }

        if (PspnBubblePopTimeBasedTrigger[bubbleIndex] != -1
            && PspnBubblePopTriggerMoveNumberToday[bubbleIndex] == -1)
        {
            timeBasedTrigger = true;
            return true;
        }

        if (PspnBubblePopTriggerNoBubble[bubbleIndex] != -1
            && dayDifferenceForTrigger >= PspnBubblePopTriggerNoBubble[bubbleIndex])
        {
            timeBasedTrigger = false;
            return true;
        }
            
        // Fires while the balance is at or below the minimum, for example at 100 coins or less
        // with the default.
        if(PspnBubblePopMinimumBalance >= Economy.TotalCash 
            && bubbleIndex == IAP_BUBBLE)
        {
            timeBasedTrigger = false;
            return true;
        }

        // Also fires when no IAP bubble has ever been seen, once the install is MIN_TEN_DAYS old.
        if(Game.DaysSinceInstall >= MIN_TEN_DAYS && 
            (dayDifferenceFromLastIap >= PspnBubblePopTriggerDaysIap || lastIapBubbleSeenAt == 0) 
            && bubbleIndex == IAP_BUBBLE)
        {
            timeBasedTrigger = false;
            return true;
        }
            
        return false;
    }

    /// <summary>
    /// Applies the limits for bubbleIndex after Triggers has fired. It returns false at the first
    /// rule that fails. Only on success does it write back cooldownBubbleVal, which may carry this
    /// kind's counter reset to 0.
    /// </summary>
    public static bool Eligibilities(int bubbleIndex)
    {
        // W2E needs no active subscription, unlocked powerups and at least one loaded ad type.
        // Xpromo needs a game found by GetGameIdToShow.
        if(bubbleIndex == W2E_BUBBLE 
            && (Subscriptions.IsSubscriptionActive() || !PowerupManager.CheckIfPowerupsUnlocked() ||
            (!AdNetwork.IsVideoAdLoaded()
                && !AdNetwork.IsVideoInterstitialLoaded()
                && !AdNetwork.IsStaticInterstitialLoaded())))
        {
            return false;
        }

        if(bubbleIndex == XPROMO_BUBBLE && gameIdToShow == -1)
        {
            return false;
        }
        
        int userLabel = Game.IsPayer ? 1 : 0;
        // Unlike the variant 1 and 2 path, this daily total includes IAP views.
        int maxCount = coinBubbleSeenInDay + w2eBubbleSeenInDay + 
            xpromoBubbleSeenInDay + iapBubbleSeenInDay;

        int bubbleDayCount;

        long maxTimestamp = Math.Max(lastCoinBubbleSeenAt,
            Math.Max(lastw2eBubbleSeenAt, Math.Max(lastXpromoBubbleSeenAt, lastIapBubbleSeenAt)));
        long lastBubbleSeenAt;
        string bubbleString;

        if (bubbleIndex == COIN_BUBBLE)
        {
            lastBubbleSeenAt = lastCoinBubbleSeenAt;
            bubbleDayCount = coinBubbleSeenInDay;
            bubbleString = "coin";
        }
        else if (bubbleIndex == W2E_BUBBLE)
        {
            lastBubbleSeenAt = lastw2eBubbleSeenAt;
            bubbleDayCount = w2eBubbleSeenInDay;
            bubbleString = "w2e";
        }
        else if(bubbleIndex == XPROMO_BUBBLE)
        {
            lastBubbleSeenAt = lastXpromoBubbleSeenAt;
            bubbleDayCount = xpromoBubbleSeenInDay;
            bubbleString = "xpromo";
        }
        else
        {
            lastBubbleSeenAt = lastIapBubbleSeenAt;
            bubbleDayCount = iapBubbleSeenInDay;
            bubbleString = "iap";
        }

        // Per-kind counters parsed from cooldownBubbleVal, one per bubble index.
        List<int> cooldowns = PSUtil.ConvertStringToIntList(cooldownBubbleVal, ",");

        if (bubbleIndex == XPROMO_BUBBLE && maxCount < PspnBubblePopXpromoRank - 1)
        {
            return false;
        }

        // A minimum of -1 switches the kind off. Otherwise the install must be at least that many
        // days old.
        if (PspnBubblePopMinDaysToShow[bubbleIndex] > Game.DaysSinceInstall ||
                    PspnBubblePopMinDaysToShow[bubbleIndex] == -1)
        {
            return false;
        }
        // reset the cooldown for this bubble if it is ready to show today
        if (bubbleDayCount == 0)
            cooldowns[bubbleIndex] = 0;

        // After the first view of a kind today, that kind's counter must reach
        // TotalBubblesOfEachType, and a value of 0 switches the rule off. For example, a value of
        // 5 with a counter of 2 blocks the bubble, while a counter of 5 lets it pass.
        if (PspnBubblePopTotalBubblesOfEachType[bubbleIndex] != 0
                            && PspnBubblePopTotalBubblesOfEachType[bubbleIndex] > cooldowns[bubbleIndex] && bubbleDayCount != 0)
        {
            return false;
        }

        // Blocks while the gap is at least the whole days since this kind was seen. With a gap of
        // 3, days 0 to 3 are blocked and day 4 passes. A kind never seen, or a gap of 0, passes.
        if (PspnBubblePopDayGapForSameKind[bubbleIndex] >= (PSUtil.GetCurrentTimestamp() - lastBubbleSeenAt) / 86400 && lastBubbleSeenAt != 0
                                && PspnBubblePopDayGapForSameKind[bubbleIndex] != 0)
        {
            return false;
        }

        // A value of 2 admits everyone. Otherwise the user label must match the value.
        if (PspnBubblePopShowToPayer[bubbleIndex] != 2 &&
                                    !(userLabel == PspnBubblePopShowToPayer[bubbleIndex]))
        {
            return false;
        }


        // The per-kind cooldown is added directly to this kind's last timestamp. The bubble is
        // refused up to and including the exact end of that window.
        if(PSUtil.GetCurrentTimestamp() <= lastBubbleSeenAt + PspnBubblePopCooldown[bubbleIndex])
        {
            return false;
        }

        // The shared cooldown in entry 4 applies only when the latest bubble was of another kind.
        // A kind that was itself the latest is covered by the check above.
        if(PSUtil.GetCurrentTimestamp() <= maxTimestamp + PspnBubblePopCooldown[4] && maxTimestamp != lastBubbleSeenAt)
        {
            return false;
        }

        // Entry 4 caps the total bubbles of all four kinds per day.
        if(!(PspnBubblePopCountPerDay[4] > maxCount))
        {
            return false;
        }

        if(!(PspnBubblePopCountPerDay[bubbleIndex] > bubbleDayCount))
        {
            return false;
        }

        // IAP waits PspnBubblePopMinimumDaysForIapPackage whole days after an IAP package
        // purchase. A purchase time of 0 means there was no purchase.
        if ((PSUtil.GetCurrentTimestamp() - LocalSessionDataManager.IapPackagePurchaseTime) / 86400 < PspnBubblePopMinimumDaysForIapPackage
            && LocalSessionDataManager.IapPackagePurchaseTime != 0
            && bubbleIndex == IAP_BUBBLE)
        {
            return false;
        }

        if (bubbleIndex == IAP_BUBBLE && Game.DaysSinceInstall < MIN_TEN_DAYS)
        {
            return false;
        }

        // Reached only when every rule passes, so a counter reset made above is kept only for an
        // eligible bubble.
        cooldownBubbleVal = PSUtil.ConvertIntListToString(cooldowns, ",");
        return true;
    }

    /// <summary>
    /// With an index, only that kind is checked. With -1, it tries IAP, xpromo, W2E and coin in
    /// that order and takes the first whose trigger and eligibility both hold. Because &amp;&amp;
    /// short-circuits, Eligibilities and its write to cooldownBubbleVal only run after a trigger
    /// fires. Each Triggers call overwrites timeBasedTrigger, which is cleared again when nothing
    /// is chosen.
    /// </summary>
    public static bool ShowBubblePopAnimation(int bubbleIndexToCheck = -1)
    {
        if(bubbleIndexToCheck != -1)
        {
            if (Triggers(bubbleIndexToCheck) && Eligibilities(bubbleIndexToCheck))
            {
                Bubble.index = bubbleIndexToCheck;
                return true;
            }
        }
        else
        {
            // 3 is IAP_BUBBLE.
            if(Triggers(3) && Eligibilities(3))
            {
                Bubble.index = 3;
                return true;
            }
            if (Triggers(XPROMO_BUBBLE) && Eligibilities(XPROMO_BUBBLE))
            {
                Bubble.index = XPROMO_BUBBLE;
                return true;
            }
            if (Triggers(W2E_BUBBLE) && Eligibilities(W2E_BUBBLE))
            {
                Bubble.index = W2E_BUBBLE;
                return true;
            }
            if (Triggers(COIN_BUBBLE) && Eligibilities(COIN_BUBBLE))
            {
                Bubble.index = COIN_BUBBLE;
                return true;
            }
        }

        timeBasedTrigger = false;
        return false;
    }

    /// <summary>
    /// Maps 0 to 3 to a powerup. Any other value gets Alliance, the same as 2.
    /// </summary>
    public static PowerupTypes GetRewardPowerupOnLastUsed(int val)
    {
        switch (val)
        {
            case 0:
                return PowerupTypes.WordRadar;
            case 1:
                return PowerupTypes.SuperSwap;
            case 2:
                return PowerupTypes.Alliance;
            case 3:
                return PowerupTypes.Booster;
            default:
                return PowerupTypes.Alliance;
        }
    }

    /// <summary>
    /// Returns the coin pack id an IAP bubble offers, or an empty string for non-payers and for a
    /// null or empty purchase list. Once the surfacing count reaches its limit, the count is reset
    /// and the bought-from-bubble flag cleared; with a limit of 0 this happens on every call.
    /// </summary>
    public static string ProdIdForIapPackage()
    {
        List<string> lastIapPurchaseIDs = LocalSessionDataManager.IapPackagesPurchasedList;
        string offeredPackageId = "";

        if (lastIapPurchaseIDs != null)
        {
            int lastIapPurchaseLength = lastIapPurchaseIDs.Count;
            if (totalSameIapPackageShow >= PspnBubblePopMaxIapSamePackageSurfacings)
            {
                totalSameIapPackageShow = 0;
                LocalSessionDataManager.IapPackageBoughtFromBubble = false;
            }

            if (Game.IsPayer)
            {
                if (!LocalSessionDataManager.IapPackageBoughtFromBubble)
                {
                    // Of the last two purchases, offers the one with the larger grantValue, and a
                    // tie offers the earlier one. For example, if the last two granted 500 and
                    // then 1200, the 1200 pack is offered.
                    if (lastIapPurchaseLength >= 2)
                    {
                        if (IAPManager.GetCoinPackageFromId(lastIapPurchaseIDs[lastIapPurchaseLength - 1]).grantValue >
                            IAPManager.GetCoinPackageFromId(lastIapPurchaseIDs[lastIapPurchaseLength - 2]).grantValue)
                        {
                            offeredPackageId = lastIapPurchaseIDs[lastIapPurchaseLength - 1];
                        }
                        else
                        {
                            offeredPackageId = lastIapPurchaseIDs[lastIapPurchaseLength - 2];
                        }

                        totalSameIapPackageShow = 0;
                    }
                    else if (lastIapPurchaseLength == 1)
                    {
                        offeredPackageId = lastIapPurchaseIDs[lastIapPurchaseLength - 1];
                    }
                }
                else
                {
                    // After a purchase from a bubble, the offer starts from the latest purchase
                    // and moves one step up the bundle list while under the surfacing limit.
                    if (lastIapPurchaseLength >= 1)
                    {
                        offeredPackageId = lastIapPurchaseIDs[lastIapPurchaseLength - 1];
                    }
                    // One specific package id is swapped for the first bundle id before any
                    // upsell.
                    if (offeredPackageId == "com.eldavex.wordpal.coins_bubble_iap")
                        offeredPackageId = IAPManager.CoinPacksBundleIds[0];
                    if (totalSameIapPackageShow < PspnBubblePopMaxIapSamePackageSurfacings)
                    {
                        offeredPackageId = UpsellPackage(offeredPackageId);
                    }
                }
            }
        }

        return offeredPackageId;
    }

    /// <summary>
    /// Returns the id that follows the given one in IAPManager.CoinPacksBundleIds and sets
    /// IapBubblePopup.trackC to "upsell". The last id, an unknown id or an empty string comes back
    /// unchanged. With [A, B, C], B becomes C and C stays C.
    /// </summary>
    public static string UpsellPackage(string id)
    {
        if (id == "")
            return id;

        var names = IAPManager.CoinPacksBundleIds;

        for (int i = 0; i < names.Count; ++i)
        {
            if (id == names[i])
            {
                if (i + 1 < names.Count)
                {
                    IapBubblePopup.trackC = "upsell";
                    return names[i + 1];
                }
            }
        }
        return id;
    }

    /// <summary>
    /// Zeroes the counter for bubbleIndex, adds one to the other three and stores the list. For
    /// example, "0,2,1,3" with index 1 becomes "1,0,2,4". Expects cooldownBubbleVal to hold at
    /// least four entries and bubbleIndex to be between 0 and 3.
    /// </summary>
    public static void SetBubbleCooldown(int bubbleIndex)
    {
        List<int> cooldowns = PSUtil.ConvertStringToIntList(cooldownBubbleVal, ",");
        for (int i = 0; i < 4; ++i)
        {
            if(i != bubbleIndex)
            {
                cooldowns[i] = cooldowns[i] + 1;
            }
        }

        cooldowns[bubbleIndex] = 0;
        cooldownBubbleVal = PSUtil.ConvertIntListToString(cooldowns, ",");
    }
    #endregion

    /// <summary>
    /// Records Game.DauDays as the day of the last W2E watch.
    /// </summary>
    public static void SetLastW2EWatchedDauDay()
    {
        LocalSessionDataManager.RewardedVideoLastSeenAt = Game.DauDays;
    }

    /// <summary>
    /// Subscribes to GameEvents.OnW2eWatched. Each call adds another subscription, so calling it
    /// twice runs the handler twice per event.
    /// </summary>
    public static void Initialize()
    {
        GameEvents.OnW2eWatched += SetLastW2EWatchedDauDay;
    }
}
