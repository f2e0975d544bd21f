// Enums and small int-constant sets of the game, with the members their users name.

public enum PowerupTypes { SuperSwap, WordRadar, Alliance, Booster }

/// <summary>Power-up prompts; the numbers are the prompt ids of PowerupPromptsManager.PromptsDict.</summary>
public enum PowerupPromptType
{
    None, useAllianceToFinishTiles, lessThan7TilesLeft, allianceScoreMoreThan30WhenLosing, allianceScoreMoreThan30,
    allianceScoreMoreThan30WhenLeading, allianceWordIsABingoWord, opponentPlaysBingoWord, useAllianceQuestPresent,
    allianceIsA7LetterWord, play7LetterWordFromRack, useTWFor20PlusScore, playJqxzOnBonusTile, useSwapForHigherScoreTiles,
    useSwapToReplaceSameTiles, useSwapToGetVowels, useAllianceFor50PlusWord, useSwapToReplaceVowels,
    useWordRadarAfter5ShuffleRecall, useSwapAfter5ShuffleRecall, useAllianceForHelp, useWordRadarForHelp
}

/// <summary>Daily quest kinds; the server names them, parsed with Enum.TryParse.</summary>
public enum DailyQuestType
{
    dailyWarsStartGame, dailyWarsStartRandomGame, dailyWarsStartBotGame, dailyWarsStartMotdGame, dailyWarsFinishGame,
    dailyWarsPlayMoves, dailyWarsPlayTiles, dailyWarsScorePoints, dailyWarsFormWordWithScore, dailyWarsFormWotd,
    dailyWarsCoverBonus, dailyWarsCoverDL, dailyWarsCoverDW, dailyWarsCoverTL, dailyWarsCoverTW, dailyWarsUsePowerup,
    dailyWarsUseAlliance, dailyWarsUseSuperSwap, dailyWarsUseWordRadar, dailyWarsWatchToEarn, dailyWarsPlayWS,
    dailyWarsCreateMiniGame, dailyWarsJoinMiniGame, dailyWarsCompleteMiniGame
}

public enum FriendType { FbFriend, Suggested, InGameFriend, Blocked }

public enum LevelReward
{
    Coins, BronzeMB, SilverMB, GoldMB, Alliance, UnlockQC, UnlockSoloSeries, UnlockClassicLB, UnlockEvents, XpBenefit,
    ExtraMoveOnLbBoost, FreePowerupPerk1, FreePowerupPerk2, PremiumTileRackPerk1, PremiumTileRackPerk2
}

public enum LevelFtue { None, NotSet, Quest, SoloSeries, Leaderboard }

/// <summary>
/// Ordered best first: `rank &lt;= QUEEN` (and `&lt;= THIRD`, `&lt;= BRONZE`) picks the top three places.
/// THIRD and BRONZE are never assigned from a position; they only bound those comparisons.
/// </summary>
public enum LB_PLAYER_RANK { ACE, KING, QUEEN, THIRD, BRONZE, RANK4TO5, RANK6TO10, RANK11TO15, RANK16TO20, JACK }

public enum LEADERBOARD_STATE { INACTIVE, ACTIVE }

/// <summary>Values of LeaderboardDataManager.GetIntroPopupIndex() (the intro popup variant; -1: none).</summary>
public enum LbState { LeaderboardResultsForUser = 4 }

/// <summary>Leaderboard notifications; the values are NotifPanel's notif types.</summary>
public enum NotifType
{
    BOOSTER_ENDED = NotifPanel.NOTIF_TYPE_LEADERBOARD_BOOSTER_END,
    LEADERBOARD_ENDED = NotifPanel.NOTIF_TYPE_LEADERBOARD_END,
    BERSERK_MISSED = NotifPanel.NOTIF_TYPE_LEADERBOARD_BERSERK_END
}

public enum InPlayNotifEnums { BerserkModeEnded = NotifPanel.NOTIF_TYPE_LEADERBOARD_BERSERK_END }

public enum MiniGameStatus { LIVE, COMPLETE, COMPLETED = COMPLETE }

/// <summary>
/// Mini-game ids of the events config, which names them. Word Strike is id 1, the only mini game; the live-event
/// lookups call it Cricket, so both names stand for it (WORD_STRIKE first, the name ToString gives).
/// </summary>
public enum MiniGameType { WORD_STRIKE = 1, Cricket = WORD_STRIKE }

public enum DailyLoginRewardType { COIN, SUPER_SWAP, WORD_RADAR, WORD_REVEAL, BRONZE_MYSTERY_BOX, SILVER_MYSTERY_BOX, GOLD_MYSTERY_BOX }

/// <summary>Variants of the daily login rewards experiment (compared with the int Experiments.DailyLoginRewards).</summary>
public static class DlrType { public const int None = 0; }

public static class WelcomeScreenSubscriptions { public const int ENABLE_COIN_OUTLINE_BOX_GLOW = 1; }

public enum BingoTypes { SevenBingo, FirstTwentyBingo, BronzeBingo, SilverBingo, GoldBingo, SpecialBingo }

public enum TimerFormat { HMS, HMSNoExtensions, HM1, MS, MSNoExtenions, SS }

public enum XP_EARN_TYPE { ROBOT_PLAY_MOVE, HUMAN_PLAY_MOVE, WORD2EARN_MOVE, MATCH_COMPLETED }

/// <summary>Product ids of the subscriptions the store's banner sells: the subscription popup's monthly and yearly packs.</summary>
public static class IAPPackageTypes { public const string CoinsSubscriptionMonthly = IAPManager.SUBSCRIPTION_MONTHLY_WITHOUT_FREETRIAL_ID, CoinsSubscriptionYearly = IAPManager.SUBSCRIPTION_YEARLY_ID; }

/// <summary>
/// Weekly quest sub-task types (SubQuest.Type, from the server); the numbers are also the task ids passed to
/// Game.UpdateWeeklyQuestTaskProgress. 22 is the use-alliance task, which SubQuest does not describe.
/// </summary>
public enum QUEST_TYPES
{
    QUEST_TYPE_SCORE = 1, QUEST_TYPE_MOVES_PLAYED, QUEST_TYPE_GAMES_STARTED, QUEST_TYPE_INVITE_FRIEND, QUEST_TYPE_SUCCESS_REFER,
    QUEST_TYPE_GAMES_COMPLETED, QUEST_TYPE_SPECIAL_INFO_30PLUS, QUEST_TYPE_SPECIAL_INFO_JQXZ, QUEST_TYPE_SPECIAL_INFO_TW,
    QUEST_TYPE_SPECIAL_INFO_DW, QUEST_TYPE_SPECIAL_INFO_START_AND_PLAY, QUEST_TYPE_SPECIAL_INFO_WR, QUEST_TYPE_SHARE_PROFILE,
    QUEST_TYPE_SEND_CHALLENGE, QUEST_TYPE_SHARE_GAMEWIN, QUEST_TYPE_CHAT_WITH_FRIENDS, QUEST_TYPE_SPECIAL_INFO_6LETTERS,
    QUEST_TYPE_SPECIAL_INFO_7LETTERS, QUEST_TYPE_SEND_CHALLENGE_TO_CONTACT, QUEST_TYPE_CREATE_MINI_BROADCAST,
    QUEST_TYPE_JOIN_MINI_BROADCAST, QUEST_TYPE_SPECIAL_INFO_SS = 23, QUEST_TYPE_SPECIAL_INFO_ANTONYM
}

public static class TaskDescriptions
{
    public const int INVITE_FRNDS = (int)QUEST_TYPES.QUEST_TYPE_INVITE_FRIEND;
    public const int VISIT_UR_FRNDS = (int)QUEST_TYPES.QUEST_TYPE_SEND_CHALLENGE;
}

public enum WeeklyQuestTask { INVITE = QUEST_TYPES.QUEST_TYPE_SUCCESS_REFER }

public static class QuestManager
{
    public enum QuestTask { SEND_ANY_MSG = QUEST_TYPES.QUEST_TYPE_CHAT_WITH_FRIENDS }
}

/// <summary>The weekly quest task types (QUEST_TYPES numbers) as the quest description card names them.</summary>
public static class QuestItems
{
    public static class QuestType
    {
        public const int PlayNewOnlineGame = 1, PlayGameWithAlliance = 2, StartOnlineGame = 3, AddFriend = 4, AddAlliance = 5,
            PlayRandomGame = 6, PlayClassicGame = 7, PlayPowerGame = 8, PlayPowerupGame = 9, PlayThemedGame = 10, PlayOnline = 11,
            UsePowerUps = 12, RefereFriendViaSharing = 13, InviteFriendToAGame = 14, WinOnlineGame = 15, ChatInAGame = 16,
            WinPowerModeGame = 17, WinPowerupGames = 18, MakeYourRefCodeKnown = 19, Broadcast = 20, JoinBroadcast = 21,
            UseAlliance = 22, UseBingoWord = 23;
    }
}

/// <summary>The weekly quest task types (QUEST_TYPES numbers) as the quest center names them; it mixes them with plain numbers.</summary>
public static class QuestType
{
    public const int TODAY_START_GAME = 3, INVITE_NOW = 4, MAKE_MOVE_AND_PASS_TURN = 11, BINGO_BLAST = 12, SHARE_PROFILE = 13,
        SHARE_EXISTING_GAME = 14, MAKE_VICTORY_SHARE = 15, CHAT_IN_GAME = 16, SEND_MESSAGE = 19, CREATE_BROADCAST = 20,
        JOIN_BROADCAST = 21, FREEZE = 23;
}

public enum MediationType { Mopub, Ironsource }

public enum WowMomentsTypes { }

/// <summary>Panel kinds LoadImage checks before it puts a downloaded picture on a reused panel (0: always).</summary>
public enum PanelType { BASIC_GAME = 1, BEST_MATCH_NEW = 2, FRIEND_LIST_PANEL = 3, BEST_MATCH_RECYCLER = 4, PROFILE_CARD = 5 }

public static class ImageData
{
    /// <summary>Passed as LoadImage's panel type: the best-match panels that show each size.</summary>
    public enum ImageSize { NONE = 0, SMALL = PanelType.BEST_MATCH_NEW, XLARGE = PanelType.BEST_MATCH_RECYCLER }
}

public static class ShopItemView
{
    /// <summary>Index into Game.MysteryBoxList, in MysteryBox.Mbox order.</summary>
    public enum MysteryBoxRewardType { Bronze, Silver, Gold }
}

/// <summary>Variants of Experiments.RetentionBot.</summary>
public enum RetentionBotType { Control, Treatment, RetentionFhrt3D, RetentionFhrt7Dv2 }

/// <summary>Kinds of bot move (BotMoveManager compares ints).</summary>
public static class MoveTypes { public const int NOT_KNOWN = -1, PLAY = 0, PASS = 1, EXCHANGE = 2; }

/// <summary>Deep-link screens, passed as the link type of the dynamic link.</summary>
public static class DeepLinkScreenName { public const int MINI_GAME_9 = FirebaseDynamicLink.LINK_TYPE_MINI_9_GAME; }

public enum ShareType { BINGO }

public enum WordStrikeGraphRewardValues { RANK_ONE, RANK_TWO, RANK_THREE }

public enum FtueHomeScreenExperiment { Game = 1 }

/// <summary>Where a dynamic link is made; numbered after FirebaseDynamicLink's LINK_TYPE_* values, which share the parameter.</summary>
public enum DynamicLinkAPI { QuickInviteButton = 10, FriendsScreenGameCardsRematchClicked, ChallengeUsingWords, QuestCenterGameRematchClicked, DearMessage }

/// <summary>The type code that User.EncodeDataForDeepLink writes into a link's data.</summary>
public enum DynamicLinkType { FRIENDS_SCREEN_REMATCH, FRIEND_QUICK_SELECT, Quest_Center_Quick_select, WELCOME_INVITE_LINK, OPEN_GAME }

/// <summary>Experiment variants compared with the ints of Experiments.</summary>
public static class Enums
{
    public enum BubbleExperiment { AUTO_POP_NOAUTO = 1, AUTO_POP_TIMEBASED = 2, TIMEBASED_RANDOM = 3, TIMEBASED_RANDOM_NOAUTO = 4 }
    public enum ChristmasThemeExperiment { NONE }
    public enum SubscriptionExperiment { NONE }
}

public static class PowerupsController { public const int POWERUP_REWARD_VID_MULTIPLIER = 2; }

/// <summary>Game.GameDataLoadedAction: a handler answers whether it handled the loaded data.</summary>
public delegate bool GameDataLoadedDelegate();

public static class Localization
{
    /// <summary>Message keys of the in-play notification (passed by name).</summary>
    public enum LOCALIZATION_FROM_KEY { noInternet }
}

public static class GameUtil
{
    /// <summary>Codes that stand in a turn's word indices when it ended without a word (-1 pass, -2 swap).</summary>
    public enum SubmitSpecialCases { Timer = -4, Resign = -3 }
}

public static class GeneralConstants
{
    public const int SECONDS_IN_MINUTE = 60, SECONDS_IN_DAY = 86400, SECONDS_IN_THREE_DAYS = 3 * SECONDS_IN_DAY;
}

public static class Platforms { public const int iOS = PSConstants.PLATFORM_IOS; }

/// <summary>A plain completion callback (Game.Nudge's animation); classes with their own callback delegate keep theirs.</summary>
public delegate void callback();
