/*
 * Keeps the saved per-player state of an iOS tracking-permission (ATT) popup flow, along with the
 * remote settings that drive it. IosIDFAV2Data round-trips seven fields through a short-key string
 * dictionary, and the static GameData loads it from Game.IosIdfaV2Data on first access.
 * IdfaRuntimeData turns one variant's column of Runtime.IdfaAttV2 into typed limits and popup
 * texts that are split on demand, and GetVarData caches one per variant. The ATT status is read
 * from the Adjust SDK once and cached until it is reassigned. ShowNativePopup2 passes the parsed
 * texts to IosIDFAV2PseudoNativePopup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IosIDFAV2
{
    public class IosIDFAV2Data
    {
        /// <summary>
        /// Neither ToString nor LoadFromString touches this flag; only GameData sets it, so the
        /// saved string is loaded into an instance once.
        /// </summary>
        public bool Loaded = false;
        private bool _reset;
        private long _lastShownTs;
        private int _ttcLastShownAt;
        private int _viewsCount;
        private bool _hardGate;
        private int _stepHardGate;
        private bool _completedIdfaFlows;
        
        public IosIDFAV2Data()
        {
            
        }
        
        public IosIDFAV2Data(string iosIdfaV2DataString)
        {
            LoadFromString(iosIdfaV2DataString);
        }
        
        /// <summary>
        /// Writes every field under a short key, and LoadFromString reads the same keys back, so
        /// renaming a key here without renaming it there drops that field from saved state.
        /// </summary>
        public override string ToString()
        {
            var dict = new Dictionary<string, string>
            {
                { "rst",  _reset.ToString() },
                { "lsts",  _lastShownTs.ToString() },
                { "tlsa",  _ttcLastShownAt.ToString() },
                { "vc",  _viewsCount.ToString() },
                { "hg",  _hardGate.ToString() },
                { "cif",  _completedIdfaFlows.ToString() },
                { "shg",  _stepHardGate.ToString() }
            };
            return PSUtil.ConvertAnyDictToString(dict);
        }
        
        /// <summary>
        /// Fields are assigned directly, so loading does not set Game.dirtyBit. An absent key
        /// leaves the field's current value, but a key that is present and fails to parse resets
        /// the field to 0 or false, because TryParse always writes its out argument.
        /// </summary>
        public void LoadFromString(string data)
        {
            var dict = PSUtil.ConvertStringToStringDictionary(data);
            // bool.TryParse accepts only "True" or "False", case-insensitive, as bool.ToString
            // writes them; text such as "1" loads as false.
            if(dict.ContainsKey("rst")) bool.TryParse(dict["rst"], out _reset);
            if(dict.ContainsKey("lsts")) long.TryParse(dict["lsts"], out _lastShownTs);
            if(dict.ContainsKey("tlsa")) int.TryParse(dict["tlsa"], out _ttcLastShownAt);
            if(dict.ContainsKey("vc")) int.TryParse(dict["vc"], out _viewsCount);
            if(dict.ContainsKey("hg")) bool.TryParse(dict["hg"], out _hardGate);
            if(dict.ContainsKey("cif")) bool.TryParse(dict["cif"], out _completedIdfaFlows);
            if(dict.ContainsKey("shg")) int.TryParse(dict["shg"], out _stepHardGate);
        }

        public int StepHardGate
        {
            get { return _stepHardGate; }
            set
            {
                _stepHardGate = value;
                // Every setter flags Game.dirtyBit after storing, even when the new value equals
                // the old one.
                Game.dirtyBit = true;
            }
        }

        public bool CompletedIdfaFlows
        {
            get { return _completedIdfaFlows; }
            set
            {
                _completedIdfaFlows = value;
                Game.dirtyBit = true;
            }
        }

        public bool HardGate
        {
            get { return _hardGate; }
            set
            {
                // Turning the hard gate off also clears the step back to 0, so re-enabling it
                // later starts at step 0; turning it on keeps the current step.
                if (!value)
                {
                    _stepHardGate = 0;
                }

                _hardGate = value;
                Game.dirtyBit = true;
            }
        }

        public int ViewsCount
        {
            get { return _viewsCount; }
            set
            {
                _viewsCount = value;
                Game.dirtyBit = true;
            }
        }

        public int TtcLastShownAt
        {
            get { return _ttcLastShownAt; }
            set
            {
                _ttcLastShownAt = value;
                Game.dirtyBit = true;
            }
        }

        public long LastShownTs
        {
            get { return _lastShownTs; }
            set
            {
                _lastShownTs = value;
                Game.dirtyBit = true;
            }
        }

        public bool Reset
        {
            get { return _reset; }
            set
            {
                _reset = value;
                Game.dirtyBit = true;
            }
        }
    }
    
    public class IdfaRuntimeData
    {
        /// <summary>
        /// Gated only when the popup flag is set and the delay is negative: with HardGatePopup
        /// true, GateDelaySecs of -1 is gated, while 0 or 30 is not.
        /// </summary>
        public bool IsPopupHardGated => HardGatePopup && GateDelaySecs < 0;

        public bool ShowIntermediatePopup;
        public bool HardGatePopup;
        public float MaximumDaysLimit;
        public float MinimumDaysLimit;
        public float DaysCd;
        public int MinimumTtcRequirement;
        public int MovesCooldown;
        public int MaxViews;
        public int GateDelaySecs;
        public long MinInstallTimeStamp;
        
        /// <summary>
        /// Raw '^'-separated strings that the text-dictionary properties below split on first read;
        /// they stay null when 15 or fewer values were given.
        /// </summary>
        private string _firstViewTextDict;
        private string _secondViewTextDict;
        private string _thirdViewTextDict;
        private string _pseudoNative1TextDict;
        private string _pseudoNative2TextDict;

        public bool AttRuntimeSwitch;
        public string MinOSVersion;
        
        private readonly Dictionary<string, string> _inGamePopupVar3TextDict = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _inGamePopupVar1TextDict = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _inGamePopupVar2TextDict = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _parsedPseudoNative1TextDict = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _parsedPseudoNative2TextDict = new Dictionary<string, string>();
        
        /// <summary>
        /// Reads settings by position. Indices 0 to 14 are read only when more than 14 values
        /// exist, index 15 is the ATT switch and index 16 the minimum OS version. With 16 values
        /// MinOSVersion stays null; with 14 or fewer every field keeps its default.
        /// </summary>
        public IdfaRuntimeData(IReadOnlyList<string> runtimeValues)
        {
            if (runtimeValues.Count > 14)
            {
                // Any text other than exactly "0", such as "1" or "no", turns the flag on.
                ShowIntermediatePopup = runtimeValues[0] != "0";
                HardGatePopup = runtimeValues[1] != "0";
                // A value that fails to parse leaves the field at 0 instead of throwing.
                float.TryParse(runtimeValues[2], out MaximumDaysLimit);
                float.TryParse(runtimeValues[3], out MinimumDaysLimit);
                float.TryParse(runtimeValues[4], out DaysCd);
                int.TryParse(runtimeValues[5], out MinimumTtcRequirement);
                int.TryParse(runtimeValues[6], out MovesCooldown);
                int.TryParse(runtimeValues[7], out MaxViews);
                int.TryParse(runtimeValues[8], out GateDelaySecs);
                _firstViewTextDict = runtimeValues[9];
                _secondViewTextDict = runtimeValues[10];
                _thirdViewTextDict = runtimeValues[11];
                _pseudoNative1TextDict = runtimeValues[12];
                _pseudoNative2TextDict = runtimeValues[13];
                long.TryParse(runtimeValues[14], out MinInstallTimeStamp);
            }
            if (runtimeValues.Count > 15)
            {
                int.TryParse(runtimeValues[15], out int att);
                // A malformed value parses to 0 and so reads as off; any nonzero number turns the
                // switch on.
                AttRuntimeSwitch = att == 0 ? false : true;
                if (runtimeValues.Count > 16)
                {
                    MinOSVersion = runtimeValues[16];
                }
            }
        }
        
        /// <summary>
        /// Built on the first read and reused afterwards. Each of the three view strings must split
        /// on '^' into at least four parts. The first view's fifth and sixth parts become the
        /// page-2 and page-3 subtitles only when it has six or more parts: "T^S^Y^N^P2^P3" adds
        /// subtitle1Page2 = "P2" and subtitle1Page3 = "P3", while a five-part string keeps only its
        /// first four.
        /// </summary>
        public Dictionary<string, string> InGamePopupVar3TextDict
        {
            get
            {
                if (_inGamePopupVar3TextDict.Keys.Count == 0)
                {
                    var viewCopy = _firstViewTextDict.Split(new char[] { '^' });
                    _inGamePopupVar3TextDict["title1"] = viewCopy[0];
                    _inGamePopupVar3TextDict["subtitle1"] = viewCopy[1];
                    _inGamePopupVar3TextDict["yes1"] = viewCopy[2];
                    _inGamePopupVar3TextDict["no1"] = viewCopy[3];
                    if (viewCopy.Length > 5)
                    {
                        _inGamePopupVar3TextDict["subtitle1Page2"] = viewCopy[4];
                        _inGamePopupVar3TextDict["subtitle1Page3"] = viewCopy[5];
                    }
                    
                    viewCopy = _secondViewTextDict.Split(new char[] { '^' });
                    _inGamePopupVar3TextDict["title2"] = viewCopy[0];
                    _inGamePopupVar3TextDict["subtitle2"] = viewCopy[1];
                    // In this variant the second view's third part is body text instead of a yes
                    // label, and its fourth part is not read.
                    _inGamePopupVar3TextDict["body2"] = viewCopy[2];
                    
                    viewCopy = _thirdViewTextDict.Split(new char[] { '^' });
                    _inGamePopupVar3TextDict["title3"] = viewCopy[0];
                    _inGamePopupVar3TextDict["subtitle3"] = viewCopy[1];
                    _inGamePopupVar3TextDict["yes3"] = viewCopy[2];
                    _inGamePopupVar3TextDict["no3"] = viewCopy[3];
                }

                return _inGamePopupVar3TextDict;
            }
        }
        
        /// <summary>
        /// Uses the same caching, but every view is read as title, subtitle, yes and no, and no
        /// page subtitles are added.
        /// </summary>
        public Dictionary<string, string> InGamePopupVar1TextDict
        {
            get
            {
                if (_inGamePopupVar1TextDict.Keys.Count == 0)
                {
                    var viewCopy = _firstViewTextDict.Split(new char[] { '^' });
                    _inGamePopupVar1TextDict["title1"] = viewCopy[0];
                    _inGamePopupVar1TextDict["subtitle1"] = viewCopy[1];
                    _inGamePopupVar1TextDict["yes1"] = viewCopy[2];
                    _inGamePopupVar1TextDict["no1"] = viewCopy[3];
                    
                    viewCopy = _secondViewTextDict.Split(new char[] { '^' });
                    _inGamePopupVar1TextDict["title2"] = viewCopy[0];
                    _inGamePopupVar1TextDict["subtitle2"] = viewCopy[1];
                    _inGamePopupVar1TextDict["yes2"] = viewCopy[2];
                    _inGamePopupVar1TextDict["no2"] = viewCopy[3];
                    
                    viewCopy = _thirdViewTextDict.Split(new char[] { '^' });
                    _inGamePopupVar1TextDict["title3"] = viewCopy[0];
                    _inGamePopupVar1TextDict["subtitle3"] = viewCopy[1];
                    _inGamePopupVar1TextDict["yes3"] = viewCopy[2];
                    _inGamePopupVar1TextDict["no3"] = viewCopy[3];   
                }

                return _inGamePopupVar1TextDict;
            }
        }
        
        /// <summary>
        /// Works like InGamePopupVar3TextDict, except that the second view has yes and no labels
        /// and each of the three views gets page-2 and page-3 subtitles when it splits into six or
        /// more parts.
        /// </summary>
        public Dictionary<string, string> InGamePopupVar2TextDict
        {
            get
            {
                if (_inGamePopupVar2TextDict.Keys.Count == 0)
                {
                    var viewCopy = _firstViewTextDict.Split(new char[] { '^' });
                    _inGamePopupVar2TextDict["title1"] = viewCopy[0];
                    _inGamePopupVar2TextDict["subtitle1"] = viewCopy[1];
                    _inGamePopupVar2TextDict["yes1"] = viewCopy[2];
                    _inGamePopupVar2TextDict["no1"] = viewCopy[3];
                    if (viewCopy.Length > 5)
                    {
                        _inGamePopupVar2TextDict["subtitle1Page2"] = viewCopy[4];
                        _inGamePopupVar2TextDict["subtitle1Page3"] = viewCopy[5];
                    }
                    
                    viewCopy = _secondViewTextDict.Split(new char[] { '^' });
                    _inGamePopupVar2TextDict["title2"] = viewCopy[0];
                    _inGamePopupVar2TextDict["subtitle2"] = viewCopy[1];
                    _inGamePopupVar2TextDict["yes2"] = viewCopy[2];
                    _inGamePopupVar2TextDict["no2"] = viewCopy[3];
                    if (viewCopy.Length > 5)
                    {
                        _inGamePopupVar2TextDict["subtitle2Page2"] = viewCopy[4];
                        _inGamePopupVar2TextDict["subtitle2Page3"] = viewCopy[5];
                    }
                    
                    viewCopy = _thirdViewTextDict.Split(new char[] { '^' });
                    _inGamePopupVar2TextDict["title3"] = viewCopy[0];
                    _inGamePopupVar2TextDict["subtitle3"] = viewCopy[1];
                    _inGamePopupVar2TextDict["yes3"] = viewCopy[2];
                    _inGamePopupVar2TextDict["no3"] = viewCopy[3];
                    if (viewCopy.Length > 5)
                    {
                        _inGamePopupVar2TextDict["subtitle3Page2"] = viewCopy[4];
                        _inGamePopupVar2TextDict["subtitle3Page3"] = viewCopy[5];
                    }
                }

                return _inGamePopupVar2TextDict;
            }
        }
        
        /// <summary>
        /// The string splits into title, subtitle, yes and no. Parts after the fourth are ignored,
        /// and fewer than four parts make the first read throw IndexOutOfRangeException.
        /// </summary>
        public Dictionary<string, string> PseudoNative1TextDict
        {
            get
            {
                if (_parsedPseudoNative1TextDict.Keys.Count == 0)
                {
                    var viewCopy = _pseudoNative1TextDict.Split(new char[] { '^' });
                    _parsedPseudoNative1TextDict["title"] = viewCopy[0];
                    _parsedPseudoNative1TextDict["subtitle"] = viewCopy[1];
                    _parsedPseudoNative1TextDict["yes"] = viewCopy[2];
                    _parsedPseudoNative1TextDict["no"] = viewCopy[3];
                }
                
                return _parsedPseudoNative1TextDict;
            }
        }
        
        public Dictionary<string, string> PseudoNative2TextDict
        {
            get
            {
                if (_parsedPseudoNative2TextDict.Keys.Count == 0)
                {
                    var viewCopy = _pseudoNative2TextDict.Split(new char[] { '^' });
                    _parsedPseudoNative2TextDict["title"] = viewCopy[0];
                    _parsedPseudoNative2TextDict["subtitle"] = viewCopy[1];
                    _parsedPseudoNative2TextDict["yes"] = viewCopy[2];
                    _parsedPseudoNative2TextDict["no"] = viewCopy[3];
                }

                return _parsedPseudoNative2TextDict;
            }
        }
    }

    /// <summary>
    /// Shared by every caller. Assigning a new instance replaces it, and if that instance's Loaded
    /// is still false, the next read loads the saved string over it.
    /// </summary>
    private static IosIDFAV2Data _gameData;
    /// <summary>
    /// Loads the saved state lazily from Game.IosIdfaV2Data, at most once per instance. A freshly
    /// created instance is loaded before it is returned.
    /// </summary>
    public static IosIDFAV2Data GameData
    {
        get
        {
            var val = _gameData;
            if (val == null)
            {
                _gameData = new IosIDFAV2Data();
                val = _gameData;
            }

            if (!val.Loaded)
            {
                val.LoadFromString(Game.IosIdfaV2Data);
                val.Loaded = true;
                return val;
            }

            return val;
        }
        set => _gameData = value;
    }

    /// <summary>
    /// True only when the OS reports an ATT status and that status is NotDetermined, meaning no
    /// choice has been made yet.
    /// </summary>
    private static bool CanShowAttFlow =>
        OSHasAttStatus && CurrentAttStatus == AttStatus.NotDetermined;

    /// <summary>
    /// -1 means the status has not been fetched yet. The first read asks Adjust and caches the
    /// integer, and assigning AttStatus.Undefined makes the next read fetch again.
    /// </summary>
    private static int _currentAttStatus = -1;
    public static AttStatus CurrentAttStatus
    {
        get
        {
            if (_currentAttStatus == -1)
            {
                _currentAttStatus = com.adjust.sdk.Adjust.getAppTrackingAuthorizationStatus();
            }
            return (AttStatus) _currentAttStatus;
        }
        set => _currentAttStatus = (int) value;
    }

    public enum AttStatus
    {
        Undefined = -1,
        NotDetermined = 0,  // No choice yet
        Restricted = 1,  // Can't show prompt
        Denied = 2,  // User chose not to show IDFA
        Authorized = 3  // User opted to show IDFA
    }

    private static string AttStatusToTrackC(AttStatus attStatus)
    {
        switch (CurrentAttStatus)
        {
            case AttStatus.Authorized:
                return "authorized";
            case AttStatus.NotDetermined:
                return "not_determined";
            case AttStatus.Restricted:
                return "restricted";
            case AttStatus.Denied:
                return "denied";
        }

        return "error";
    }
    
    /// <summary>
    /// Refreshes the cached status from Adjust and records it as a counter, but only on the
    /// OSXPlayer platform with OSSupportsATT true; otherwise it only logs the skip.
    /// </summary>
    public static void UpdateAttStatus()
    {
        if(Application.platform == RuntimePlatform.OSXPlayer && OSSupportsATT)
        {
            CurrentAttStatus =
                (AttStatus) com.adjust.sdk.Adjust.getAppTrackingAuthorizationStatus();
            Track.TrackCounter("ios14_idfa", "permission_status", AttStatusToTrackC(CurrentAttStatus), "adjust");
            Debug.LogWarning("Setting ATT status to: "  + CurrentAttStatus + " - " + CurrentAttStatus);
        } else {
            Debug.LogWarning("Skipping ATT fetch.");
        }
    }

    public static void UpdateAttStatusToFan()
    {
        var fanRequirementOnAtt = User.AttFanFromRuntimeCache;
        // With no cached mapping, the FAN tracking flag is left unchanged; otherwise the current
        // status selects the value passed on.
        if (fanRequirementOnAtt == null)
            return;
        Util.SetFanAdvertiserTrackingEnabled(fanRequirementOnAtt[CurrentAttStatus]);
    }
    
    public static bool OSSupportsATT => false;

    /// <summary>The player's variant of the ATT flow experiment.</summary>
    public static int Variant => Experiments.IosIDFA;
    /// <summary>
    /// VarData follows the player's experiment variant, while Var1Data and Var3Data always read
    /// variants 1 and 3.
    /// </summary>
    public static IdfaRuntimeData VarData => GetVarData(Variant);
    public static IdfaRuntimeData Var1Data => GetVarData(1);
    public static IdfaRuntimeData Var3Data => GetVarData(3);

    /// <summary>
    /// Parsed settings keyed by variant. An entry is never rebuilt, so later changes to
    /// Runtime.IdfaAttV2 are not seen for a variant that has already been read.
    /// </summary>
    private static readonly Dictionary<int, IdfaRuntimeData> _varData = new Dictionary<int, IdfaRuntimeData>();

    /// <summary>
    /// Runtime.IdfaAttV2 holds one row per setting with one entry per variant (as IosIdfaV3 reads it), so a
    /// variant's settings are column variant - 1. Built once per variant.
    /// </summary>
    private static IdfaRuntimeData GetVarData(int variant)
    {
        // Rows shorter than the variant are dropped instead of padded, which moves every later
        // setting up one position. A variant of 0 or less matches no row and yields all defaults.
        // For example, variant 2 takes row[1] from each row.
        if (!_varData.TryGetValue(variant, out var data))
            _varData[variant] = data = new IdfaRuntimeData(Runtime.IdfaAttV2.Where(row => variant > 0 && row.Count >= variant).Select(row => row[variant - 1]).ToList());
        return data;
    }

    /// <summary>
    /// Opens the second pseudo-native popup with the variant's texts; the flags tell which answer led here.
    /// </summary>
    public static void ShowNativePopup2(int playerVariant, bool fromYesOnFirstNative, bool fromNoOnFirstNative, bool fromYesOnInGameVar2 = false, bool fromYesOnInGameVar3 = false)
    {
        // Texts come from the variant passed in, not necessarily the player's current one, and
        // must include the title, subtitle, yes and no keys.
        var texts = GetVarData(playerVariant).PseudoNative2TextDict;
        PSScreenManager.ShowPopup<IosIDFAV2PseudoNativePopup>(new IosIDFAV2PseudoNativePopup.IosIDFAV2PseudoNativePopupData
        {
            PlayerVariant = playerVariant,
            PopupNumber = 2,
            TitleText = texts["title"],
            SubtitleText = texts["subtitle"],
            YesCtaText = texts["yes"],
            NoCtaText = texts["no"],
            FromYesOnFirstNative = fromYesOnFirstNative,
            FromNoOnFirstNative = fromNoOnFirstNative,
            FromYesOnInGameVar2 = fromYesOnInGameVar2,
            FromYesOnInGameVar3 = fromYesOnInGameVar3
        });
    }

    public static bool OSHasAttStatus{
        get{ return false; }
    }
}
