// Screen numbers kept in Util.CurScreen, under the names the screens use. The numbers are those the code
// assigns and compares as plain ints: 1 login, 2 home (game list), 3 game board, 4 create game, 5 profile,
// 7 friends, 8 game start animation, 9 game start, 10 game over, 11 guest login, 12 chat, 16 loading,
// 18 edit profile, 19 word of the day, 20 contact permission, 21 contacts, 23 badges, 25 message center,
// 28 quest center, 30 leaderboard, 32 store; the others are numbers no code assigns as a literal.

public enum ScreenName
{
    HOME_SCREEN = 2, GAME_LIST_SCREEN = 2, MP_GAMELIST = 2, GAME = 3, gameScreen = 3, MULTIPLE_GAME_SCREEN = 3,
    QUICK_SELECT_OPPONENT_SCREEN = 4, PROFILE_SCREEN = 5, FRIENDS_SCREEN = 7, LOADING_SCREEN = 16, LEADERBOARD_SCREEN = 30
}

public static class Screens { public const int Game_Screen = 3, CREATE_SCREEN = 4, FRIENDS_SCREEN = 7, STORE = 32; }

public enum ScreenTypes { Store = 32 }

public static class PSScreen { public const int STORE = 32; }

public enum ScreenType { AnonymousLoginScreen = 11 }

public enum ScreenNumbers
{
    GameListScreen = 2, GameBoardScreen = 3, GameStartAnim = 8, GameStartScreen = 9, GameOverScreen = 10, FtueListScreen = 13,
    MessageCenter = 25
}

public enum ScreenNames { FTUE_LIST_SCREEN = ScreenNumbers.FtueListScreen }

public enum CURRENTSCREEN { ALLFRIENDS = 14 }

/// <summary>Screens of the first-launch flow, where a network failure sends the user back to login.</summary>
public static class FLStateMachine { public const int FIRST_PROFILE = 6, COUNTRY_LANG_SELECT = 15; }

/// <summary>Tab the how-to-play screen is opened with (passed where a screen number goes).</summary>
public static class HowToPlayTabState { public const int Powerups = 3; }
