// Tags passed to Logger.Log/LogError under the names the callers use; each is one of Logger's TAG_* values
// (Logger looks every tag but TAG_WORD_WARS up in its feature list).

public static class PSLogSource { public const int QUESTS = Logger.TAG_QUEST_CENTER; }

public static class PSLogType { public const int QUEST = Logger.TAG_WEEKLY_QUESTS; }

public static class ModuleID { public const int QUEST = Logger.TAG_WEEKLY_QUESTS; }

public static class LogGroup { public const int RESPONSE_TIME = Logger.TAG_RESP_TIME_TRAINING; }

public static class LogModules { public const int CHAT = Logger.TAG_CHAT; }

public static class FeatureName { public const int Leaderboard = Logger.TAG_LEADERBOARD; }

public static class LogFilter { public const int GenericMessage = Logger.TAG_WORD_WARS, Server = Logger.TAG_WORD_WARS, Powerups = Logger.TAG_WORD_WARS; }

public static class Area { public const int DEFAULT = Logger.TAG_WORD_WARS, SHOP = Logger.TAG_STORE_SCREEN_V2; }

public static class LogTypes { public const int Multiplayer = Logger.TAG_WORD_WARS; }

public static class ErrorType { public const int WRONG_DATA_PASSED = Logger.TAG_WORD_WARS; }
