// Shared constants of the in-house framework: server addresses (read from settings), request keys,
// platform codes and the sources of cross-promotion links.
using System;
using System.Collections.Generic;

public static class PSConstants
{
    /// <summary>A server address: the environment variable when set, else the default.</summary>
    static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    public static readonly string LOGIN_SERVER_LOGIN = Setting("LOGIN_SERVER_LOGIN", "https://login-server.example/login");
    public static readonly string LOGIN_SERVER_REST = Setting("LOGIN_SERVER_REST", "https://login-server.example/rest");
    /// <summary>Where downloaded config files (the leaderboard schedule) live.</summary>
    public static readonly string CONFIG_SERVER = Setting("CONFIG_SERVER", "https://config-host.example/misc_web_server/configs");
    public static readonly string TRACKING_SERVER = Setting("TRACKING_SERVER", "https://tracking-server.example/track");

    /// <summary>
    /// AES keys (UTF-8, 32 bytes) and their IVs (base64, 16 bytes) for request bodies; EncryptionUtil picks
    /// the pair by request timestamp modulo the count. Placeholders: the server side must hold the same pairs.
    /// </summary>
    public static readonly IDictionary<string, string> ENCRYPTION_KEY_IV_MAP = new Dictionary<string, string>
    {
        { "placeholder-request-key-0000000a", "AAECAwQFBgcICQoLDA0ODw==" },
        { "placeholder-request-key-0000000b", "EBESExQVFhcYGRobHB0eHw==" },
    };

    /// <summary>Platform codes of PSUtil.GetPlatform() and PSUtil.GetTrackingClient().</summary>
    public const int PLATFORM_ANDROID = 0, PLATFORM_IOS = 1;
    public const int TRACKING_CLIENT_GP = PLATFORM_ANDROID, TRACKING_CLIENT_IOS = PLATFORM_IOS;

    /// <summary>Keys of the bot info dictionaries.</summary>
    public const string REFID = "refid", NAME = "name";

    public const long ONE_DAY_IN_SECONDS = 86400;

    /// <summary>Where a cross-promotion store visit comes from; the numbers are Quests' SOURCE_ID_* values.</summary>
    public enum SKADNETWORK_CAMPAIGNS
    {
        QUEST_CENTER = Quests.SOURCE_ID_QUEST_CENTER, PROFILE = Quests.SOURCE_ID_PROFILE, ADWALL = Quests.SOURCE_ID_ADWALL,
        W2E_QUEST = Quests.SOURCE_ID_W2E_QUEST, BUBBLE_POP = Quests.SOURCE_ID_BUBBLE_POP, PSPN_CAROUSEL = Quests.SOURCE_ID_PSPN_CAROUSEL,
        YOUR_MOVE_PSPN = Quests.SOURCE_ID_YM_QUEST
    }

    /// <summary>Sources passed to Quests.HitAdjustTracking.</summary>
    public enum SOURCE_ADJUST_EVENT_TRACK { GAME_INSTALL_PROFILE = Quests.SOURCE_ID_PROFILE }
}

/// <summary>
/// Platform codes of PSUtil.GetPlatform() under the names different callers use. Callers compare it with
/// GetPlatform's int and cast that int to it (XPromoQuestRuntimes), so it converts both ways.
/// </summary>
public struct PSPlatform
{
    public static readonly PSPlatform ANDROID = new PSPlatform(PSConstants.PLATFORM_ANDROID), IOS = new PSPlatform(PSConstants.PLATFORM_IOS);
    public static readonly PSPlatform PS_PLATFORM_ANDROID = ANDROID, PS_PLATFORM_IOS = IOS;

    private readonly int code;
    private PSPlatform(int code) { this.code = code; }

    public static explicit operator PSPlatform(int code) => new PSPlatform(code);
    public static implicit operator int(PSPlatform platform) => platform.code;
}

public static class Platform { public const int Android = PSConstants.PLATFORM_ANDROID, iOS = PSConstants.PLATFORM_IOS; }

public static class PlatformControl { public const int IOS = PSConstants.PLATFORM_IOS; }

public static class AppPlatform { public const int ANDROID = PSConstants.PLATFORM_ANDROID; }

public static class PlatformFinder
{
    public enum Platform { ANDROID = PSConstants.PLATFORM_ANDROID, IOS = PSConstants.PLATFORM_IOS }
}

public static class PSDateTime { public const int SECONDS_IN_DAY = 86400; }

/// <summary>Texts and price of the solo-play start popup.</summary>
public static class SPConstants
{
    public const string LETS_PLAY_TEXT = "Let's Play", LETS_PLAY_TEXT_2_PREFIX = "Let's Play Level ";
    public const int GAME_ENTRY_FEE = SoloPlayManager.SOLO_PLAY_COIN_VALUE;
}
