/*
 * Central store of the player-facing text and key strings for a word game client: toasts, error
 * banners, notifications, share messages, quest and leaderboard copy, and rich-text snippets. Most
 * members are compile-time constants. Some are static readonly arrays, lists and dictionaries,
 * built once when the class is first initialized, and a few are plain mutable static strings. Many
 * values carry placeholder tokens such as %N%, %name% or {}, which nothing here replaces, or begin
 * or end with a space or ": " so they can be joined to a name, count or word. The only behaviour
 * is a property that returns a randomly picked bot reminder on every read.
 */
using System.Collections.Generic;

namespace Library
{
    /// <summary>
    /// Holds no instance state: every member is const or static, so it is used through the type
    /// name. C# copies const values into the code that reads them, so a changed const reaches other
    /// assemblies only after they are recompiled. Static and static readonly fields are read at run
    /// time instead.
    /// </summary>
    public class Strings
    {
        /// <summary>
        /// Mixed-case toast text. ERROR_TEXT_NO_INTERNET further down is a separate upper-case
        /// string, so editing one leaves the other unchanged.
        /// </summary>
        public const string NO_INTERNET_TOAST = "No Internet Connection Available";
        public const string FB_LOGIN_ERROR = "There was some error while logging to facebook. Please check your internet connection and try loggin again";

        public const string COMING_SOON = "Coming Soon!";

        /// <summary>
        /// Reads as an identifier rather than display text, so its exact spelling and case matter
        /// wherever it is compared or used as a key.
        /// </summary>
        public const string RECENT_NUDGE = "recentNudge";

        /// <summary>
        /// Same words as COMING_SOON but with a lower-case "s", so the two are distinct values and
        /// compare unequal under ordinal comparison.
        /// </summary>
        public const string NOT_IMPLEMENTED = "Coming soon!";

        public const string CHAT_GAME_OVER_TOAST = "Rematch your game to start a conversation";
        public const string ASK_FRIENDS_TOAST = "Requests sent successfully!";

        public const string APP_DESCRIPTION = "Spell your way to Victory!";

        public const string APP_NAME = "Word Wars";

        public const string DYNAMIC_LINK_TITLE = "Let's play WordWars!";

        /// <summary>
        /// Starts with a space so it can be appended straight after a display name: name +
        /// NUDGE_NOTIF_TEXT reads "&lt;name&gt; nudged you! Play your turn".
        /// </summary>
        public const string NUDGE_NOTIF_TEXT = " nudged you! Play your turn";
        public const string APP_REQUEST_GAME_START_MSG_FALLBACK = "I just challenged you to a game of WordWars. Play your turn now! #Wordwars #Word.";
        /// <summary>
        /// %N% is a literal token that nothing in this class substitutes; the same token appears in
        /// DLINK_INVITE_MESSAGE, so both need the same replacement step before display.
        /// </summary>
        public const string APP_REQUEST_GAME_START_MSG = "It’s your turn against %N% in “Word Wars";

        public const string ONLINE_TEXT = "Online Now!";
        public const string INVITE_TO_PLAY = "Invite them to Play!";
        public const string INVITE_NO_SENT_TEXT = "Invite already sent!";
        public const string INVITE_REMIND_TEXT = "REMIND THEM TO PLAY!";
        public const string PLAYED_TODAY = "Played today!";
        public const string FB_BUTTON_TEXT = "PLAY WITH FRIENDS";
        public const string FB_DESC_TEXT = "players are playing with friends";
        public const string GENERIC_ERROR = "Oops! Some error occured. Please try again after some time.";


        /// <summary>
        /// The three bubble texts share their numbering with TITLE_1_HOW_TO_PLAY to
        /// TITLE_3_HOW_TO_PLAY, giving one short title and one sentence per number.
        /// </summary>
        public const string BUBBLE_1_HOW_TO_PLAY = "The first word played should cover the center tile.";
        public const string BUBBLE_2_HOW_TO_PLAY = "Words can be played left to right or top to bottom, just make sure to connect them.";
        public const string BUBBLE_3_HOW_TO_PLAY = "Form words covering bonus tiles to double or triple your word scores.";


        public const string TITLE_1_HOW_TO_PLAY = "First word";
        public const string TITLE_2_HOW_TO_PLAY = "Tile placement";
        public const string TITLE_3_HOW_TO_PLAY = "Bonus tiles and scoring";

        public const string DLINK_INVITE_MESSAGE = "%N% is waiting for you to play!";

        public const string LOGIN_CUSTOM_ERROR = "Please wait while we log you in!";

        public const string YOU_DECLINED = "YOU DECLINED!";
        public const string THEY_DECLINED = "THEY DECLINED";
        public const string YOU_WON = "YOU WON!";
        public const string YOU_LOST = "YOU LOST!";
        public const string YOU_RESIGNED = "YOU RESIGNED!";
        public const string THEY_RESIGNED = "THEY RESIGNED!";
        public const string GAME_DRAW = "IT'S A DRAW!";
        public const string YOU_TIMED_OUT = "YOU TIMED OUT!";
        public const string THEY_TIMED_OUT = "THEY TIMED OUT!";
        public const string GAME_EXPIRED = "GAME EXPIRED!";

        /// <summary>
        /// Begins with a space and contains a line break, so the name placed before it sits on the
        /// first line with "played the highest" and "SCORING WORD" falls on the second.
        /// </summary>
        public const string HIGHEST_WORD_SCORED_BY = " played the highest\nSCORING WORD";
        public const string GAME_OVER_SHARE_TEXT_OTHERS = "I just played an exciting game on Word Wars! Join the fun ";

        public const string THEY_PASSED = "THEY PASSED";
        public const string THEY_USED_SWAP = "THEY USED SWAP";

        public const string NAME_LETTER_W = "W";

        public const string NAME_LETTER_HASH = "#";

        public const string NEW_CHALLENGER = "NEW CHALLENGER";

        public const string NEW_GAME_REQUEST = "NEW GAME REQUEST";

        public const string LETS_PLAY = "Let's Play";

        public const string CREATE_GAME = "Create game";

        public const string REMATCH = "REMATCH";

        public const string DEBUG = "DEBUG:: ";

        public const string QUEST_DESC_SUBHEADING = "Finish this week's goals to earn the badge.";

        public const string QUEST_DESC_COMPLETED = "Weekly Challenge Completed!";
        /// <summary>
        /// SUBSTRING_1 and SUBSTRING_2 sandwich a number. For example, QUEST_IN_PLAY_SUBSTRING_1 +
        /// 40 + QUEST_IN_PLAY_SUBSTRING_2 reads "You have completed 40% of your quest task!". The %
        /// sign already starts the second part, so the number must be inserted without one.
        /// </summary>
        public const string QUEST_IN_PLAY_SUBSTRING_1 = "You have completed ";
        public const string QUEST_IN_PLAY_SUBSTRING_2 = "% of your quest task!";
        public const string QUEST_IN_PLAY_COMPLETED = "Congratulations! Challenge Completed!";

        public const string QUEST_CONGRATULATIONS = "Congratulations!";

        public const string QUEST_BEGINNER_PROGRESS = "You are one step closer to earning the beginner's badge!";
        public const string QUEST_BEGINNER_START = "Complete the tasks shown below to earn beginner's badge";
        public const string QUEST_BEGINNER_DESC = "Complete the tasks below and earn the Beginner's Badge!";

        public const string QUEST_TITLE_BEGINNER = "Beginner's Quest";
        public const string QUEST_BEGINNER_COMPLETED = "Beginner's Quest Completed";

        public const string QUEST_TITLE_WEEKLY = "Weekly Quest";
        public const string QUEST_WEEKLY_TITLE_COMPLETED = "Weekly Quest Completed";
        public const string QUEST_WEEKLY_START = "Complete the tasks shown below to earn this week's badge!";

        public const string QUEST_WEEKLY_PROGRESS = "You are one step closer to earning the quest badge";
        public const string QUEST_WEEKLY_COMPLETE = "You have completed the weekly quest";

        /// <summary>
        /// The colour tag is part of the value. It renders as coloured text only in a component
        /// that interprets rich-text tags; anywhere else the tag characters appear verbatim around
        /// DONE.
        /// </summary>
        public const string QUEST_WEEKLY_TASK_DONE = "<color=#0ca500ff>DONE</color>";


        public const string QUEST_CONTINUE = "Continue";
        public const string QUEST_SEE_BADGES = "See Badges";

        public const string QUEST_CENTER_NOTIF_TEXT = "You have completed a quest and earned rewards!";
        public const string YOU_PASSED_YOUR_TURN = "You Passed your turn";
        public const string YOU_USED_SWAP = "You used Swap";

        public const string OPPONENT_TURN_TO_PLAY = "It's opponent's turn to play";

        public const string YOUR_TURN_TO_PLAY = "It's your turn to play";

        public const string YOUR_TURN_WAS_PASSED = "Your turn was passed";

        public const string QUEST_PANEL_INCOMPLETE_FOOTER = "Beat the goal to earn this week's badge";

        public const string QUEST_PANEL_COMPLETE_FOOTER = "This week's goal has been achieved!";

        public const string ERROR_TEXT_TILES_CONNECT = "TILES SHOULD BE CONNECTED!";
        public const string ERROR_TEXT_CENTER_TILE = "FIRST WORD SHOULD INTERSECT CENTER TILE!";
        public const string ERROR_TEXT_TILES_ONE_LINE = "TILES SHOULD BE IN 1 LINE!";
        public const string ERROR_TEXT_TILES_NO_SPACE = "TILES SHOULD NOT HAVE SPACES!";
        public const string ERROR_TEXT_NO_CONNECT_OLD_TILES = "NO CONNECTION WITH OLD TILES!";
        public const string ERROR_TEXT_NOT_ENOUGH_FREE_TILES = "NOT ENOUGH FREE TILES";
        public const string ERROR_TEXT_PLACE_TILES_FIRST = "YOU NEED TO PLACE TILES FIRST!";
        /// <summary>
        /// Ends with ": " so the offending words can be appended: ERROR_TEXT_INCORRECT_WORDS +
        /// "QZX" yields "INCORRECT WORDS: QZX". ERROR_TEXT_ALREADY_USED_WORD follows the same
        /// pattern.
        /// </summary>
        public const string ERROR_TEXT_INCORRECT_WORDS = "INCORRECT WORDS: ";
        public const string ERROR_TEXT_ALREADY_USED_WORD = "ALREADY USED WORD: ";
        public const string ERROR_TEXT_NOT_YOUR_TURN = "IT'S NOT YOUR TURN!";
        public const string ERROR_TEXT_NO_INTERNET = "NO INTERNET CONNECTION DETECTED";
        public const string ERROR_TEXT_INVALID_WORD = "INVALID WORD: 1 LETTER WORD NOT ALLOWED";
        public const string ERROR_TEXT_CLIENT_SERVER_OUT_OF_SYNC = "Client and Server out of Sync. Refreshing the game";

        /// <summary>
        /// Each ERROR_CONTEXT_TEXT_ value shares its suffix with an ERROR_TEXT_ banner above and
        /// holds a shorter sentence-case line. The TILES_CONNECT and NO_CONNECT_OLD_TILES entries
        /// hold identical text.
        /// </summary>
        public const string ERROR_CONTEXT_TEXT_TILES_CONNECT = "New tiles need to touch old tiles";
        public const string ERROR_CONTEXT_TEXT_CENTER_TILE = "Center tile needs to be occupied";
        public const string ERROR_CONTEXT_TEXT_TILES_ONE_LINE = "Tiles need to be in straight line";
        public const string ERROR_CONTEXT_TEXT_TILES_NO_SPACE = "Tiles should be connected";
        public const string ERROR_CONTEXT_TEXT_NO_CONNECT_OLD_TILES = "New tiles need to touch old tiles";
        public const string ERROR_CONTEXT_TEXT_NOT_ENOUGH_FREE_TILES = "Not enough free tiles";
        public const string ERROR_CONTEXT_TEXT_INVALID_WORD = "One tile word not allowed";

        /// <summary>
        /// Ends with a size tag and an inline sprite tag. The size tag is left open at the end of
        /// the string, so any text appended after this value would take on that size.
        /// </summary>
        public const string EMPTY_CENTER_TILE_TEXT = "Your first word must cover the center square<size=30><sprite=5 color=#002e5b>";
        /// <summary>
        /// Leading space lets a count go in front: 5 + LETTERS_LEFT gives "5 letters left".
        /// </summary>
        public const string LETTERS_LEFT = " letters left";

        public const string GAME_OVER = "GAME OVER";
        public const string CAROUSEL_TITLE_INVITE = "PLAY WITH FRIENDS";
        public const string CAROUSEL_TITLE_WOTD = "WORD OF THE DAY";
        /// <summary>
        /// Two tokens, %PROGRESS% and %TOTAL%, must both be replaced. With 2 of 5 tasks done it
        /// reads "WEEKLY QUEST - 2/5"; replacing only one leaves the other token on screen.
        /// </summary>
        public const string CAROUSEL_TITLE_QUESTS_WITH_PROGRESS = "WEEKLY QUEST - %PROGRESS%/%TOTAL%";
        /// <summary>
        /// %QTY% is followed by a literal "+", so replacing it with 10 gives "10+ friends earned
        /// the badge!".
        /// </summary>
        public const string CAROUSEL_FOOTER_QUESTS_ALTERNATE = "%QTY%+ friends earned the badge!";
        public const string CAROUSEL_FOOTER_QUESTS_BEGINNERS = "Win the Beginner's Badge!";
        public const string FNA_INVITE_LINK_TEXT = "I played my move. It’s your turn to play now.\nDownload Wordwars to continue our game!\nLink: ";
        /// <summary>
        /// Holds two independent tokens, %WORD% and %SCORE%, and ends with "Link: " so a link can
        /// be appended after substitution, as in FNA_INVITE_LINK_TEXT above.
        /// </summary>
        public const string FNA_INVITE_WORD_LINK = "I just played the word %WORD% for %SCORE% points.\nDownload Word Wars to play your turn!\nLink: ";
        public const string LOSE_GAME_TITLE_TEXT = "Login using Facebook?";
        public const string LOSE_GAME_SUBTITLE_TEXT = "Word Wars is more fun with friends. Don't miss out on the excitement.";
        public const string LOSE_GAME_FB_BUTTON_TEXT = "Let's do it";
        public const string LOSE_GAME_GUEST_BUTTON_TEXT = "Not now";
        public const string WOTD_EXAMPLES_HEADER = "EXAMPLE SENTENCE";
        public const string WORD_WARS_TITLE = "WordWars";

        public const string WOTD_MESSAGE = "WORD OF THE DAY";
        public const string ANDROID_FORCE_UPGRADE = "A new version of Word Wars is available. Tap upgrade to download the latest version from Google Play.";
        public const string IOS_FORCE_UPGRADE = "A new version of Word Wars is available. Tap upgrade to download the latest version from App Store.";
        public const string DEEP_LINK_GAME_START_PUSH_NOTIF_MESSAGE = "%Friend% just joined WordWars from your invitation. Play with them now!";

        public const string DEFINTION_NOT_FOUND_TEXT = "This is a valid Word Wars word, but no definition was found.";
        public const string NOT_VALID_WORD_WARS_WORD = "This is not a valid Word Wars word.";
        /// <summary>
        /// Rich-text markup for a bingo badge. The BINGO_TYPE_n_TEXT and
        /// BINGO_TYPE_n_GAMEBOARD_TEXT pairs show the same words at different sizes and line
        /// heights. Types 1 and 2 differ in the shown number, 30 versus 50, and in the small
        /// variants also in the first line height, 12% versus 15%. The embedded line breaks and
        /// nested line-height tags are part of the layout, so a change of wording should touch only
        /// the text between the size tags.
        /// </summary>
        public const string BINGO_TYPE_0_TEXT = "<line-height=50%><size=30px>7</size><color=#F0B54BFF>\n<size=7px>LETTERS</size></color></line-height>";
        public const string BINGO_TYPE_1_TEXT = "<line-height=12%>\n\n<line-height=30%><cspace=-2em></cspace><sup>+</sup>\n<line-height=40%><size=22px>30</size>\n<color=#F0B54BFF><size=8px>POINTS</size></color></line-height></line-height></line-height>";
        public const string BINGO_TYPE_2_TEXT = "<line-height=15%>\n\n<line-height=30%><cspace=-2em></cspace><sup>+</sup>\n<line-height=40%><size=22px>50</size>\n<color=#F0B54BFF><size=8px>POINTS</size></color></line-height></line-height></line-height>";

        public const string BINGO_TYPE_0_GAMEBOARD_TEXT = "<line-height=40%> <size=130px>7</size><color=#F0B54BFF>\n<size=30px>  LETTERS</size></color></line-height>";
        public const string BINGO_TYPE_1_GAMEBOARD_TEXT = "<line-height=12%>\n\n<line-height=35%><cspace=-2em></cspace><sup>+</sup>\n<line-height=45%><size=90px>30</size>\n<color=#F0B54BFF><size=30px> POINTS</size></color></line-height></line-height></line-height>";
        public const string BINGO_TYPE_2_GAMEBOARD_TEXT = "<line-height=12%>\n\n<line-height=35%><cspace=-2em></cspace><sup>+</sup>\n<line-height=45%><size=90px>50</size>\n<color=#F0B54BFF><size=30px> POINTS</size></color></line-height></line-height></line-height>";

        public const string NUMBER_SEARCHED_IN_DICTIONARY = "No definition available";
        public const string DICTIONARY_ERROR = "Oops! We could not get the definition for you. Please try again";

        public const string FROM_CONTACT = "From Contacts!";

        public const string HANDPICKED_TEXT = "Handpicked for you";
        public const string MOTD_TEXT = "Play to earn";
        public const string MOTD_FB_FRIEND = "Facebook Friend";
        public const string MOTD_MUTUAL_FRIEND = "Mutual Friend";
        public const string MOTD_RANDOM_FRIEND = "Similar Skill";

        public const string CHAT_TURN_COUNT_WELCOME_TEXT = "Hello! You'll be able to chat as soon as both players have played at least 1 turn.";
        public const string CHAT_WELCOME_TEXT = "Welcome to a new chat!\nSay 'hi' to get the conversation started.";

        public const string CHAT_BLOCK_USER = "Block user";
        public const string CHAT_UNBLOCK_USER = "Unblock user";
        public const string CHAT_DELETE_CONFIRMATION = "Are you sure you would like to delete the chat messages?";
        public const string CHAT_BLOCK_CONFIRMATION = "Blocking will prevent this user from sending you new game invites, moves or chats. You will also delete all active games with this player.";

        /// <summary>
        /// Together with CHAT_PLAYER_MAXED_OUT_TITLE and CHAT_PLAYER_MAXED_OUT these are fixed
        /// sentences with no tokens. INGAME_NOTIF_PLAYER_MAXED_OUT is a shorter copy of the chat
        /// text, so the two must be edited separately.
        /// </summary>
        public const string CHAT_PLAYER_BLOCKED = "You will not see them in the game.";
        public const string CHAT_PLAYER_MAXED_OUT_TITLE = "Maxed out";

        public const string CHAT_PLAYER_MAXED_OUT = "Wow! This player has reached maximum limit on number of games. They cannot be challenged until they finish one. Try challenging another friend.";

        public const string INGAME_NOTIF_PLAYER_MAXED_OUT = "Wow! This player has reached maximum limit on number of games. Try challenging another friend.";

        public const string CHAT_CONTACT_SUPPORT_BODY = "You have been reported by multiple players for misdemeanor. You will not be able to access chat because of that. If you think this is an error on our part, please write to us.";

        /// <summary>
        /// %firstname% is matched by exact text. Tokens in this class are spelled inconsistently
        /// (%N%, %name%, %Friend%, %firstname%, %OPPONENT%), so each string needs its own spelling
        /// replaced, case included.
        /// </summary>
        public const string INGAME_NOTIF_HELP_ALLIANCE = "%firstname% needs your help. Check Now!";
        public const string INGAME_NOTIF_CLAIM_ALLIANCE = "%firstname% has helped you. Check Now!";

        public const string VIEW_CONTACTS = "VIEW CONTACTS";

        public const string GET_STARTED = "GET STARTED";

        public const string D0_Notif_TITLE = "WordWars";

        public const string D0_Notif_FORM_WORDS = "Try forming “WORDS” on the board";

        public const string D0_Notif_SMART_BOT_GAME = "Practice your skills with Smart Bot before starting a real battle!";

        public const string D0_Notif_MAKE_YOUR_MOVE = "Challenge awaits! Make your move!";

        /// <summary>
        /// Identifier-style values like this one and LOCAL_NOTIF_D0_DROP_OFF_NOTIF contain no
        /// spaces and read as keys rather than sentences, so their exact text and case matter
        /// wherever they are compared.
        /// </summary>
        public const string START_SMART_BOT_MATCH = "SMART_BOT_MATCH";

        public const string LOCAL_NOTIF_D0_DROP_OFF_NOTIF = "D0_DROP_OFF_NOTIF";

        public const string WS_EVENT_START_MESSAGE = "Event has started!";
        public const string WS_EVENT_END_MESSAGE = "Results announced!";
        public const string WS_EVENT_BEFORE_END_MESSAGE = "Hurry Up!";

        public const string MESSAGE_HELLO = "Hello!";
        public const string MESSAGE_WAITING_FOR_MOVE = "Hey! I'm waiting for your move! Play soon";
        public const string MESSAGE_HI = "Hi!";
        public const string MESSAGE_PLAY_YOUR_MOVE = "Play your move!";
        /// <summary>
        /// Consists only of a sprite tag, so without a rich-text renderer it shows as the literal
        /// tag.
        /// </summary>
        public const string MESSAGE_EMOJI = "<sprite=4>";

        public const string DELIMITER_WORD_INFO = "$";

        /// <summary>
        /// Not a stored value: every read calls RandomMessageForBot, so two reads can return
        /// different text. A caller that needs the same message twice must keep the first result.
        /// </summary>
        public static string MESSAGE_PLAY_FAST
        {
            get
            {
                return RandomMessageForBot();

            }
        }

        /// <summary>
        /// Static readonly stops reassignment of the array field but not of its elements;
        /// overwriting an element changes the text for every later reader. The D1, D3 and D7 title
        /// and subtitle arrays each hold three entries, so any index from 0 to 2 is valid for all
        /// six.
        /// </summary>
        public static readonly string[] QUEST_NOTIF_D1_TITLES =
       {
            "Brand New Quest!",
            "It's LIVE!",
            "Early bird gets the badge!",
        };

        public static readonly string[] QUEST_NOTIF_D1_SUBTITLES =
        {
            "Well begun is half done! Play your best move!",
            "The quest for an awesome badge is ON!",
            "Play the new quest to win it all!",
        };

        public static readonly string[] QUEST_NOTIF_D3_TITLES =
       {
            "It's selling like hotcakes!",
            "It's a quest riot!",
            "Quest still awaits!",
        };

        /// <summary>
        /// "x%" in the second subtitle is literal text that nothing in this class replaces, unlike
        /// the %TOKEN% style used elsewhere.
        /// </summary>
        public static readonly string[] QUEST_NOTIF_D3_SUBTITLES =
        {
            "Have the zest? Play the quest, grab the badge!",
            "x% have earned a new badge! Win yours now!",
            "They came, they played, they won! You're next!",
        };

        public static readonly string[] QUEST_NOTIF_D7_TITLES =
       {
            "Get before it's gone forever!",
            "Quest expires today",
            "Final announcement!",
        };

        public static readonly string[] QUEST_NOTIF_D7_SUBTITLES =
        {
            "Rush to claim your quest badge!",
            "Hurry now or forever hold your peace!",
            "Quest expires in a few hours! Hurry!",
        };


        public const string BEGINNER_QUEST_REMINDER_NOTIF_TEXT = "Your beginners’ quest will expire soon! Come and Play now!";
        /// <summary>
        /// Packs many fields into one string using ':', ',', '|' and '$' as separators, and holds
        /// the literal tokens %st% and %et%. Nothing in this class splits it or substitutes those
        /// tokens. It repeats the text of QUEST_BEGINNER_DESC and QUEST_TITLE_BEGINNER inline
        /// instead of referencing those constants, so editing them does not update this string.
        /// </summary>
        public const string BEGINNER_QUEST_INFO = "0:2$12|3$1|6$1,2$12|3$1|6$1,2$10|3$1|6$1:%st%:%et%:q0.png:Complete the tasks below and earn the Beginner's Badge!:Beginner's Quest:A saying in Buddhism,'It is useful to have a Beginner's Mind';";
        public const string BEGINNER_QUEST_BADGE_NAME = "Beginner's Quest";
        public const string BEGINNER_QUEST_BADGE_DESC = "No one starts off being excellent.";

        /// <summary>
        /// Begins with a space for a number of hours: 6 + QUEST_NOTIF_INCOMPLETE reads "6 hours
        /// left before the Weekly Quest ends, Play Now!". QUEST_NOTIF_COMPLETE works the same way.
        /// </summary>
        public const string QUEST_NOTIF_INCOMPLETE = " hours left before the Weekly Quest ends, Play Now!";
        public const string QUEST_NOTIF_COMPLETE = " hours left before a new Quest unlocks, Get ready!";

        /// <summary>
        /// DAILY_QUEST_REMINDER_NOTIF and DAILY_QUEST_LAPSER_NOTIF hold two entries each, so valid
        /// indices are 0 and 1.
        /// </summary>
        public static readonly string[] DAILY_QUEST_REMINDER_NOTIF = {
            "Did you know that our quests expire in a day? Play now to mint those coins!",
            "No stale quests! Come back for fresh ways to get extra coins!",
        };

        public static readonly string[] DAILY_QUEST_LAPSER_NOTIF = {
            "They came; they played; they claimed! It's your turn now!",
            "What's in a Daily Quest? Stairway to giant rewards! Play now!",
        };

        public const string SC_MESSAGE = "Claim those exciting rewards by completing today’s Showdown Challenge!";
        /// <summary>
        /// SC_ACTIVE_MESSAGE_1 and _2 both carry %name%, which has to be replaced in each before
        /// display.
        /// </summary>
        public const string SC_ACTIVE_MESSAGE_1 = "It’s your turn against %name%";
        public const string SC_ACTIVE_MESSAGE_2 = "If you don’t make a move now, %name% will win";

        /// <summary>
        /// Static readonly rather than const, so the value is read at run time and an edit here
        /// reaches other assemblies without recompiling them.
        /// </summary>
        public static readonly string SOLO_BOT_NAP_OVER = "Smarty is back in action. Make your move now!";
        public static readonly string SOLO_BOT_REMINDER = "Your game against Smarty will expire soon. Play now!";

        /// <summary>
        /// Builds a fresh twelve-entry list on every call and returns the entry at the index
        /// produced by PSUtil.getRandomIntInRange(0, 12). The list's valid indices are 0 through
        /// 11, so the list length and that upper argument have to be changed together when messages
        /// are added or removed.
        /// </summary>
        private static string RandomMessageForBot()
        {

            int RandomAlorithm = PSUtil.getRandomIntInRange(0, 12);
            var messageList = new List<string>() {
"Why don't you play your move",
"Waiting...",
"Your move..",
"Hey, pls play your move",
"lets finish this game ASAP" ,
"its ur turn, can u play",
"its your turn, please play your move",
"Hey, can you play your move",
"Hey waiting for ur move",
"Hey waiting for your move",
"I want to finish this game, Lets play!!!",
"Been a while since you played your last turn",
};
            return messageList[RandomAlorithm];
        }



        #region BUTTONS
        /// <summary>
        /// Button labels are stored already upper-cased, so their display case comes from the value
        /// itself.
        /// </summary>
        public const string CHAT_NOW = "CHAT";
        public const string PLAY_NOW = "PLAY";
        public const string USE_NOW = "USE";
        public const string START_GAME = "START";
        public const string INVITE_NOW = "INVITE";
        public const string SHARE_NOW = "SHARE";
        public const string SEND_NOW = "SEND";
        public const string COMPLETE_GAME = "COMPLETE";
        #endregion

        #region D1_FTUE

        /// <summary>
        /// These three trigger values are single words with no spaces, unlike the toast texts
        /// beside them. They are useful only when they match, case included, the names they are
        /// compared with or passed to.
        /// </summary>
        public const string SUPER_SWAP_FTUE_ANIMATION_TRIGGER = "SuperSwap";
        public const string WORD_RADAR_FTUE_ANIMATION_TRIGGER = "WordRadar";
        public const string CLOSES_POWERUP_FTUE_ANIMATION_TRIGGER = "FtueClose";
        public const string SUPER_SWAP_CARD_TOAST_TITLE_ACTIVE_STATE = "Super Swap";
        public const string SUPER_SWAP_CARD_TOAST_ACTIVE_STATE = "Swap letter tiles without losing your turn!";

        public const string WORD_RADAR_CARD_TOAST_TITLE_ACTIVE_STATE = "Word Radar";
        public const string ALLIANCE_POWERUP_CARD_TOAST_TITLE_ACTIVE_STATE = "Word Reveal";
        public const string WORD_RADAR_CARD_TOAST_ACTIVE_STATE = "See where words can be played!";
        public const string ALLIANCE_POWERUP_TOAST_ACTIVE_STATE = "Find a valid playable word on the board!";

        public const string TITLE_THEIR_MOVE = "Not your turn!";

        public const string SUPER_SWAP_CARD_TOAST_THEIR_MOVE = "Use Super Swap when it's your turn";
        public const string WORD_RADAR_CARD_TOAST_THEIR_MOVE = "Use Word Radar when it's your turn";
        public const string ALLIANCE_POPWERUP_CARD_TOAST_THEIR_MOVE = "Use Word Reveal power up when it's your turn";

        /// <summary>
        /// Toast texts for the blocked states of a power-up card. POWERUP_ALREADY_ACTIVE and
        /// POWERUP_ALLIANCE_ALREADY_ACTIVE share their first line; the second adds a line break and
        /// a further sentence.
        /// </summary>
        public const string SUPER_SWAP_CARD_TOAST_USED = "Only 1 use allowed each turn";
        public const string POWERUP_ALREADY_ACTIVE = "Already active!";
        public const string POWERUP_ALLIANCE_ALREADY_ACTIVE = "Already active!\nAsk friends for more.";
        public const string POWERUP_CARD_TOAST_TITLE_GAMEOVER = "Game completed!";
        public const string POWERUP_CARD_TOAST_GAMEOVER = "Power ups cannot be used";
        public const string POWERUP_CARD_TOAST_EMPTY_TILEBAG = "No letters in the tile bag to swap with";
        #endregion


        #region PROFILE
        /// <summary>
        /// %USERNAME% is the only token here, and the sentence continues after it, so the
        /// replacement should not add its own trailing punctuation.
        /// </summary>
        public const string PROFILE_USERNAME_SHARE_TEXT = "Let's play Words Wars. My username is %USERNAME% Click here to get started.";
        public const string PLAY_TEXT = "PLAY";
        public const string INVITE_TEXT = "Invite";

        public const string TITLE_NEW_INVITE_TEXT = "Enjoying word wars?";
        #endregion

        public const string TITLE_MBOX_POPUP_GOLDEN = "Earn a Golden Mystery Box!";
        public const string DESC_MBOX_POPUP_NORMAL_INVITE = "Send a challenge to your friends and earn a golden mystery box when they join!";
        public const string DESC_MBOX_POPUP_CONTACT_INVITE = "Send a challenge to your contact and earn a golden mystery box when they join!";
        /// <summary>
        /// %MYSTERY_BOX_TYPE% sits mid-sentence before "mystery box", so the replacement is a
        /// single word or phrase.
        /// </summary>
        public const string SUB_HEADING_MBOX_REWARD = "You won a %MYSTERY_BOX_TYPE% mystery box!";
        public const string DESC_MBOX_REWARD = "Tap the box to open";

        /// <summary>
        /// The bronze, silver and golden display names are colour words ("Pink", "Orange",
        /// "Purple"), not the tier names, so text built from these constants shows the colour
        /// words.
        /// </summary>
        public const string MYSTERY_BOX_NAME_BRONZE = "Pink";
        public const string MYSTERY_BOX_NAME_SILVER = "Orange";
        public const string MYSTERY_BOX_NAME_GOLDEN = "Purple";

        #region D1_MOTD_X
        public const string MOTD_PROFILE_CARD_STRING = "Play 3 moves to get:";
        /// <summary>
        /// FIRST_CHAT_PROMPT_TITLES and SUBSEQUENT_CHAT_PROMPT_TITLES hold two entries each.
        /// FIRST_CHAT_PROMPT_MESSAGES reuses MESSAGE_HI, so editing that constant also changes this
        /// array and the prompt rows below.
        /// </summary>
        public static readonly string[] FIRST_CHAT_PROMPT_TITLES = { "Strike a convo!", "Know your opponent!" };
        public static readonly string[] SUBSEQUENT_CHAT_PROMPT_TITLES = { "Get talking!", "Talk personally!" };
        public static readonly string[] FIRST_CHAT_PROMPT_MESSAGES = { MESSAGE_HI, "Hola there!" };
        /// <summary>
        /// Jagged array of four rows, each a two-string pair; CHAT_PROMPT_MESSAGES_TYPE_2 has two
        /// such rows. Code reading the second entry of a row relies on every row keeping at least
        /// two strings.
        /// </summary>
        public static readonly string[][] CHAT_PROMPT_MESSAGES_TYPE_1 = new string[][] {
            new string[] { "Hey!", "Brilliant play!" },
            new string[] { MESSAGE_HI, "Well played!" },
            new string[] { "Hey!", "Nicely played!" },
            new string[] { MESSAGE_HI, "I'm in awe!" },
        };
        public static readonly string[][] CHAT_PROMPT_MESSAGES_TYPE_2 = new string[][] {
            new string[] { MESSAGE_HI, "Your turn is up!" },
            new string[] { "Hey!", "Play fast!" },
        };
        #endregion

        public const string FTUE_VAR_4_FGS_LETTER_LEFT_TEXT = "Keep going! Form WORD";
        /// <summary>
        /// The colour and size tags both open and close around the single word WORDING, followed by
        /// an inline sprite tag. Editing the word means editing only the text between the tags.
        /// </summary>
        public const string FTUE_VAR_4_UFM_LETTER_LEFT_TEXT = "Play<color=#3dff15ff><size=50> WORDING</size></color> and use the bonus tile <sprite=4>";
        public const string FTUE_VAR_4_FGS_O_LETTER_LEFT_TEXT = "Well done! Now place O";
        public const string FTUE_VAR_4_FGS_W_LETTER_LEFT_TEXT = "Place W on the gameboard";
        /// <summary>
        /// %OPPONENT% is mid-sentence and must be replaced before display.
        /// </summary>
        public const string FTUE_NEW_GAME_PROMPT_TEXT = "Start a NEW GAME while %OPPONENT% plays back!";

        #region D_1_VAR_4

        public const string YOUR_MOVE_MOTD_TEXT = " NEW MATCH ";
        public const string YOUR_MOVE_NEW_CHALLENGE = " NEW CHALLENGE ";
        public const string YOUR_MOVE_BROADCAST = "ACCEPTED";
        #endregion

        #region WSM_MORE_PANEL

        /// <summary>
        /// The ON and OFF variants differ only in their first word, so a change to the rest of the
        /// sentence must be made in both.
        /// </summary>
        public const string WSM_MORE_PANEL_ON = "ON See how strong your word is";
        public const string WSM_MORE_PANEL_OFF = "OFF See how strong your word is";
        #endregion


        /// <summary>
        /// Eighteen entries, each starting with a space so it reads as a continuation after a
        /// subject. The first thirteen say "covered" and the next four "crossed". Only the last
        /// contains %meters%, so only that one needs a number substituted.
        /// </summary>
        public static readonly string[] MOMENTUM_QUOTES = new string[]
        {
        " covered the height of Buckingham Palace.",
        " covered the height of Colosseum.",
        " covered the height of Taj Mahal.",
        " covered the height of Pyramid of Giza.",
        " covered the height of Eiffel Tower.",
        " covered the height of CN Tower.",
        " covered the height of Burj Khalifa.",
        " covered the height of Sydney Harbour Bridge.",
        " covered the height of Brooklyn Bridge.",
        " covered the height of Golden Gate Bridge.",
        " covered the height of Mount Fuji.",
        " covered the height of Denali.",
        " covered the height of Mount Everest.",
        " crossed the height of Ozone Layer.",
        " crossed the height of Stratosphere.",
        " crossed the height of Mesosphere.",
        " crossed the height of Thermosphere.",
        " are %meters% meters above Thermopause."
        };


        #region BERSERK MODE text

        public const string CONTACT_US = "Contact us";

        public const string CONFIRM = "Confirm";

        public const string OKAY = "Okay";

        public const string BACK = "Back";
        public const string YES = "Yes";

        public const string NO = "No";

        /// <summary>
        /// Lower-case static readonly fields forming two pairs, "You just"/"They have" and
        /// "You"/"They", one side for the player and one for the opponent.
        /// </summary>
        public static readonly string myText = "You just";
        public static readonly string opponentText = "They have";
        public static readonly string mySmallText = "You";
        public static readonly string opponentSmallText = "They";

        #endregion

        public const string FTUE_GAME_START_SCREEN_TEXT = "Your first game!";

        public const string BROADCAST_ERROR_MESSAGE = "Too late, the game just expired.\nTry another one.";
        public const string BROADCAST_WHATSAPP_CUSTOM_TOAST_TITLE = "Share your game as Whatsapp status!";
        public const string BROADCAST_WHATSAPP_CUSTOM_TOAST_SUBTEXT = "Playing with friends is more fun";
        public const string JOINEE_MYSTERY_BOX_HEADER = "Here's to the love for WordWars that we share! Keep playing!";

        #region BINGO SEGMENT

        /// <summary>
        /// The collection initializer calls Add for each pair, so a duplicate key would throw
        /// ArgumentException during type initialization. That surfaces as
        /// TypeInitializationException on the first access to any static field or the property;
        /// const reads are unaffected because they are inlined. Every OTHERGAMES key also appears
        /// in PSGAMESNAMES, which adds key 10.
        /// </summary>
        public static readonly Dictionary<int, string> OTHERGAMES = new Dictionary<int, string>
        {
          {9, "Playing Word Trip increases your Avg score."},
          {11, "Playing Crossword Jam increases your Avg score."},
          {14, "Playing Word Bliss increases your Avg score."},
          {8, "Playing DTC increases your Avg score."},
          {16, "Solitaire players respond to moves 30% faster"},
          {4, "Playing Word Trek increases your Avg score."},
          {12, "Guess Up players respond to moves 20% faster"},
          {17, "Playing Crossword Explorer increases your Avg score."},
          {15, "Playing Word Planet increases your Avg score."},
          {20, "Playing Word Bingo increases your Avg score."}
        };

        /// <summary>
        /// Key 10 maps to APP_NAME, so renaming the app constant changes this entry too. Listing
        /// order does not matter for lookups.
        /// </summary>
        public static readonly Dictionary<int, string> PSGAMESNAMES = new Dictionary<int, string>
        {
          {9, "Word Trip"},
          {11, "Crossword Jam"},
          {14, "Word Bliss"},
          {8, "DTC"},
          {10, APP_NAME},
          {16, "Solitaire"},
          {4, "Word Trek"},
          {12, "Guess Up"},
          {17, "Crossword Explorer"},
          {15, "Word Planet"},
          {20, "Word Bingo"}
        };

        /// <summary>
        /// Plain static fields, neither const nor readonly, so any code can reassign them at run
        /// time and every later reader sees the new text. WOTD_SHARE_LINK,
        /// DICTIONARY_PANEL_SHARE_TEXT and the two BINGO_SHARE_MESSAGE fields carry %WOTD%, %WORD%
        /// and %SCORE%. The Twitter and Facebook bingo texts are currently identical.
        /// </summary>
        public static string GAME_OVER_SHARE_TEXT = "I just played an exciting game on Word Wars! Join the fun #Wordwars #Words #Scrabble ";
        public static string WOTD_SHARE_LINK = "Exercise your brain by playing new words everyday! \nI just learned a new word %WOTD%.\nCheckout Word Wars: ";
        public static string DICTIONARY_PANEL_SHARE_TEXT = "Need a brain workout?\nI just learned a new word %WORD%.\nCheckout Word Wars: ";
        public static string BINGO_SHARE_MESSAGE_TWITTER = "I am on a roll and just scored %SCORE% points on Word wars. Can you stand up to my challenge? Download now! #Wordwars #Words #Scrabble ";
        public static string BINGO_SHARE_MESSAGE_FB = "I am on a roll and just scored %SCORE% points on Word wars. Can you stand up to my challenge? Download now! #Wordwars #Words #Scrabble ";
        //bingo
        //recurring
        public static readonly Dictionary<BingoTypes, string> RecurringBingoInvitePopupText = new Dictionary<BingoTypes, string>() {
        { BingoTypes.BronzeBingo, "I just made my {}th 30+ points BINGO on WordWars!! Join me for a match."},
        { BingoTypes.SilverBingo, "I just made my {}th 50+ points BINGO on WordWars!! Can you stand up to my challenge?"},
        { BingoTypes.GoldBingo, "I just made my {}th 100+ points BINGO on WordWars!! Challenge thrown down to you !"}
        };

        public static readonly string BINGO_PERSONAL_BEST_SHARE = "Breaking my own records on WordWars. Join me on this fun game for a match! Download now.";

        //century
        public static readonly string FirstBingoHeaderText = "The Firsts are always special.";
        public static readonly string FirstBingoSubheaderText = "Make them count!";
        public static readonly string FirstBingoInviteText = "I made my first ever Bingo on WordWars. You can join the fun too !";
        public static readonly string RecurringBingoDisplayText = "{}th milestone!!";
        /// <summary>
        /// The field cannot be reassigned, but the List itself can still be changed with Add or
        /// Remove by any caller, altering the three-entry set for every later reader.
        /// </summary>
        public static readonly List<string> RecurringBingoDisplaySubText = new List<string>() { "Let it keep coming !", "Nothing better than getting better !", "Another feather in your cap !" };
        /// <summary>
        /// Holds only the keys 25, 50, 100 and 200, and CenturyBingoDisplaySubText and
        /// CenturyBingoInviteText use the same four keys. For a count such as 30, the indexer
        /// throws KeyNotFoundException and TryGetValue returns false.
        /// </summary>
        public static readonly Dictionary<int, string> CenturyBingoDisplayText = new Dictionary<int, string>()
        { { 25,  "It’s a quarter century."},
        {50, "It’s a Half century."},
        {100, "Who hit the Century Bingo?"},
        {200, "Double century!"},
        };
        public static readonly Dictionary<int, string> CenturyBingoDisplaySubText = new Dictionary<int, string>()
        { { 25,  "History in the making"},
        {50, "*Drum Rolls*"},
        {100, "Let the world know !"},
        {200, "You are unstoppable"},
        };
        public static readonly Dictionary<int, string> CenturyBingoInviteText = new Dictionary<int, string>()
        { { 25,  "I hit a biggie with my 25th BINGO on WordWars!! Throwing down this challenge to you."},
        {50, "A half century of {}+ BINGO on WordWars! Up for a match with me ?"},
        {100, "I hit a Bingo century up in the air ! Join me on this voyage on Wordwars"},
        {200, "I hit a Bingo century up in the air ! Join me on this voyage on Wordwars"},
        };
        #endregion

        /// <summary>
        /// Like the share texts above, these three are mutable statics that can be reassigned at
        /// run time, unlike the constants that follow.
        /// </summary>
        public static string PROFILE_SHARE_TEXT = "Check out my Word Wars stats, Can you standup to the challenge? ";
        public static string BROADCAST_SHARE_MESSAGE = "Join my open game on Word Wars & Let's upgrade our vocabulary together!\n";
        public static string DYNAMIC_LINK_TEXT = "Can you beat me in a game of WordWars? Both of us earn exciting rewards when you join. Tap here to play:";
        public const string PROFILE_SCREEN_REVAMP_AVERAGE = "Average Score: ";
        public const string DEFAULT_ABOUT_TEXT = "Hey there! Let's get the battle started!";
        public const string PROFILE_SCREEN_CLASSIC_BOARD_HEADER = "Classic Board";
        public const string PROFILE_SCREEN_MINI_BOARD_HEADER = "Open Challenge";
        /// <summary>
        /// Tokens in this block are lower-case (%name%, %date%, %lvl%). PROFILE_SCREEN_JOINED_ON
        /// and PROFILE_MORE_JOINED_ON both need %date%, each replaced separately.
        /// </summary>
        public const string PROFILE_SCREEN_OTHER_GAMES_LABEL = "%name% playing other games";
        public const string PROFILE_SCREEN_JOINED_ON = "JOINED: %date%";
        public const string PROFILE_MORE_JOINED_ON = "Since %date%";
        public const string PROFILE_ADD_BUTTON = "Add Friend";
        public const string PROFILE_XP_LEVEL_TEXT = "Level: %lvl%";
        public const string PROFILE_BADGE_SHARE_TITLE = "Share your badge";
        /// <summary>
        /// Four numbered tokens, %val1% to %val4%, each replaced independently. An unreplaced token
        /// stays visible, so all four need values.
        /// </summary>
        public const string PROFILE_SHARE_SECOND_PART = "Games won: %val1% | Average Word Score: %val2% | Average Game Score: %val3% | Highest game score: %val4%";

        //Leaderboards

        public const string LEADERBOARD_STARTED_TITLE = "A brand new leaderboard is live !";
        public const string LEADERBOARD_STARTED_SUBTITLE = "Start playing now to emerge on top !";
        public const string LEADERBOARD_IN_PROGRESS_TITLE = "The battle is getting fierce !";
        public const string LEADERBOARD_IN_PROGRESS_SUBTITLE = "Keep scoring to outplay your opponents on the leaderboard !";
        public const string LEADERBOARD_END_REMINDER_TITLE = "Hurry! It’s not won yet !";
        public const string LEADERBOARD_END_REMINDER_SUBTITLE = "Continue playing to make the cut before the leaderboard ends !";
        public const string LEADERBOARD_ENDED_TITLE = "Well fought for the title!";
        public const string LEADERBOARD_ENDED_SUBTITLE = "Leaderboard is over. Tap to see the final standings !";
        public const string BERSERK_START_SOON_TITLE = "Berserk mode starts soon!";
        public const string BERSERK_START_SOON_SUBTITLE = "Free booster active for the next 30 min, Get 50% bonus leaderboard score!";
        /// <summary>
        /// %moves% also appears in LEADERBOARD_ALERT_MSG_AVAILABLE_IN_MOVES_SUBTITLE, so one
        /// replacement routine with that token serves both.
        /// </summary>
        public const string LEADERBOARD_BUTTON_BOOSTED_TEXT = "%moves% moves";
        public const string LEADERBOARD_GAMEBOARD_INTRO_POPUP_TEXT1 = "It’s time we start the war of the week! New leaderboard up!";
        public const string LEADERBOARD_GAMEBOARD_INTRO_POPUP_TEXT2 = "New scores, new ranks! There’s a lot happening on the leaderboard!";
        public const string LEADERBOARD_GAMEBOARD_INTRO_POPUP_TEXT3 = "The war is on! Booster help you climb up the leaderboard ladder fast!";
        public const string LEADERBOARD_ALERT_MSG_AVAILABLE_IN_MOVES_TITLE = "Keep playing!";
        public const string LEADERBOARD_ALERT_MSG_AVAILABLE_IN_MOVES_SUBTITLE = "You are %moves% moves away from unlocking the leaderboard.";
        public const string LEADERBOARD_HEADER_STARTS_IN_TIME_PREFIX = "Leaderboard starts in:";
        public const string LEADERBOARD_HEADER_STARTS_SOON_PREFIX = "Leaderboard starts:";
        public const string LEADERBOARD_HEADER_ENDS_IN_TIME_PREFIX = "Leaderboard ends in:";
        /// <summary>
        /// Unlike the three prefixes above, this one ends with a space after the colon, so a value
        /// can be appended without adding one.
        /// </summary>
        public const string LEADERBOARD_HEADER_UNLOCKS_IN_MOVES_PREFIX = "Leaderboard unlocks in: ";

        //Score Popups

        public const string NOTIF_PERMISSION_RESURFACING_POPUP_BOT_GAME = "Get notified when someone new challenges you!";
        public const string NOTIF_PERMISSION_RESURFACING_POPUP_REAL_GAME = "Get notified when they play their move!";
        public const string NO_MORE_POSSIBLE_MOVES_TITLE = "No more moves possible.";
        /// <summary>
        /// Ends with " : " so a score can be appended: NO_MORE_POSSIBLE_MOVES_SUBTITLE + 12 reads
        /// "Score from opponent's tiles : 12". PLAYER_TILES_FINISHED_SUBTITLE follows the same
        /// pattern.
        /// </summary>
        public const string NO_MORE_POSSIBLE_MOVES_SUBTITLE = "Score from opponent's tiles : ";
        public const string GAMEOVER_TITLE = "Game Over";
        public const string OPPONENT_TILES_FINISHED_SUBTITLE = "Opponent finished the tiles";
        public const string PLAYER_TILES_FINISHED_SUBTITLE = "Bonus points from opponent's tiles : ";
        public const string ROUNDS_COMPLETED_SUBTITLE = "All rounds completed";

        //W2E

        public const string W2E_V1_INFO = "Watch a video to get this tile rack!";
        /// <summary>
        /// Contains a line break, so it shows on two lines wherever line breaks are honoured.
        /// </summary>
        public const string INSUFFICIENT_COINS_TEXT = "Insufficient coins !\nWatch a video or make a purchase.";
    }

}
