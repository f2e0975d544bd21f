using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
#if UNITY_IOS
using System.Text.RegularExpressions;
using UnityEngine;
#endif

public class IosIdfaV3
{
    #region Root Class & Variables
    public class IosIdfaV3Data
    {
        [JsonIgnore] public bool Loaded = false;
        private long _lastShownTs = 0;
        private int _ttcLastShownAt = 0;
        private int _viewsCount = 0;
        private bool _hardGate = false;
        private int _stepHardGate = 0;
        private bool _completedIdfaFlows = false;
        private bool _seenSourceSurvey = false;

        public IosIdfaV3Data()
        {
        }

        public IosIdfaV3Data(string iosIdfaV3DataString)
        {
            LoadFromString(iosIdfaV3DataString);
        }

        public override string ToString()
        {
            return Util.SerializeToWarsDataObject(this);
        }

        public void LoadFromString(string data)
        {
            IosIdfaV3Data iosIdfaV3Data = Util.DeserializeFromWarsDataObject<IosIdfaV3Data>(data);
            _lastShownTs = iosIdfaV3Data._lastShownTs;
            _ttcLastShownAt = iosIdfaV3Data._ttcLastShownAt;
            _viewsCount = iosIdfaV3Data._viewsCount;
            _hardGate = iosIdfaV3Data._hardGate;
            _stepHardGate = iosIdfaV3Data._stepHardGate;
            _completedIdfaFlows = iosIdfaV3Data._completedIdfaFlows;
            _seenSourceSurvey = iosIdfaV3Data._seenSourceSurvey;
        }

        [JsonProperty("sss")]
        public bool SeenSurvey
        {
            get => _seenSourceSurvey;
            set
            {
                _seenSourceSurvey = value;
                Game.dirtyBit = true;
            }
        }


        [JsonProperty("shg")]
        public int StepHardGate
        {
            get => _stepHardGate;
            set
            {
                _stepHardGate = value;
                Game.dirtyBit = true;
            }
        }

        [JsonProperty("cif")]
        public bool CompletedIdfaFlows
        {
            get => _completedIdfaFlows;
            set
            {
                _completedIdfaFlows = value;
                Game.dirtyBit = true;
            }
        }

        [JsonProperty("hg")]
        public bool HardGate
        {
            get => _hardGate;
            set
            {
                _ = value == false ? _stepHardGate = 0 : 0;

                _hardGate = value;
                Game.dirtyBit = true;
            }
        }

        [JsonProperty("vc")]
        public int ViewsCount
        {
            get => _viewsCount;
            set
            {
                _viewsCount = value;
                Game.dirtyBit = true;
            }
        }

        [JsonProperty("tlsa")]
        public int TtcLastShownAt
        {
            get => _ttcLastShownAt;
            set
            {
                _ttcLastShownAt = value;
                Game.dirtyBit = true;
            }
        }

        [JsonProperty("lsts")]
        public long LastShownTs
        {
            get => _lastShownTs;
            set
            {
                _lastShownTs = value;
                Game.dirtyBit = true;
            }
        }
    }

    public class IdfaV3RuntimeData
    {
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
        public bool ShowProgressBar;
        public string MinOSVersion;

        public IdfaV3RuntimeData(IReadOnlyList<string> runtimeValues)
        {
            if (runtimeValues.Count <= 11)
                return;

            ShowIntermediatePopup = runtimeValues[0] != "0";
            HardGatePopup = runtimeValues[1] != "0";
            float.TryParse(runtimeValues[2], out MaximumDaysLimit);
            float.TryParse(runtimeValues[3], out MinimumDaysLimit);
            float.TryParse(runtimeValues[4], out DaysCd);
            int.TryParse(runtimeValues[5], out MinimumTtcRequirement);
            int.TryParse(runtimeValues[6], out MovesCooldown);
            int.TryParse(runtimeValues[7], out MaxViews);
            int.TryParse(runtimeValues[8], out GateDelaySecs);
            long.TryParse(runtimeValues[9], out MinInstallTimeStamp);
            MinOSVersion = runtimeValues[10];
            int.TryParse(runtimeValues[11], out var num);
            ShowProgressBar = num != 0;
        }
    }

    public class IdfaV3RuntimeText
    {
        public readonly Dictionary<Type, Dictionary<int, List<string>>> PopupTexts = new Dictionary<Type, Dictionary<int, List<string>>>();

        public IdfaV3RuntimeText(List<string> idfaAttText)
        {
            if (idfaAttText.Count <= 4)
                return;

            //Var1
            PopupTexts.Add(typeof(IosIdfaV3Var1Popup1), new Dictionary<int, List<string>> { { 0, idfaAttText[0].Split('^').ToList() } });
            PopupTexts.Add(typeof(IosIdfaV3Var1AttPopup), new Dictionary<int, List<string>> { { 0, idfaAttText[1].Split('^').ToList() } });
            PopupTexts.Add(typeof(IosIdfaV3Var1Popup3), new Dictionary<int, List<string>> { { 0, idfaAttText[2].Split('^').ToList() } });
            PopupTexts[typeof(IosIdfaV3Var1Popup3)].Add(1, idfaAttText[3].Split('^').ToList());
            PopupTexts[typeof(IosIdfaV3Var1Popup3)].Add(2, idfaAttText[4].Split('^').ToList());
            //Var2
            PopupTexts.Add(typeof(IosIdfaV3Var2Popup1), new Dictionary<int, List<string>> { { 0, idfaAttText[0].Split('^').ToList() } });
            PopupTexts.Add(typeof(IosIdfaV3Var2AttPopup), new Dictionary<int, List<string>> { { 0, idfaAttText[1].Split('^').ToList() } });
            PopupTexts.Add(typeof(IosIdfaV3Var2Popup3), new Dictionary<int, List<string>> { { 0, idfaAttText[2].Split('^').ToList() } });
            PopupTexts[typeof(IosIdfaV3Var2Popup3)].Add(1, idfaAttText[3].Split('^').ToList());
            PopupTexts[typeof(IosIdfaV3Var2Popup3)].Add(2, idfaAttText[4].Split('^').ToList());
            //Var3
            PopupTexts.Add(typeof(IosIdfaV3Var3Popup1), new Dictionary<int, List<string>> { { 0, idfaAttText[2].Split('^').ToList() } });
            PopupTexts[typeof(IosIdfaV3Var3Popup1)].Add(1, idfaAttText[3].Split('^').ToList());
            PopupTexts[typeof(IosIdfaV3Var3Popup1)].Add(2, idfaAttText[4].Split('^').ToList());
            //Var4
            PopupTexts.Add(typeof(IosIdfaV3Var4Popup1), new Dictionary<int, List<string>> { { 0, idfaAttText[2].Split('^').ToList() } });
            PopupTexts[typeof(IosIdfaV3Var4Popup1)].Add(1, idfaAttText[3].Split('^').ToList());
            PopupTexts[typeof(IosIdfaV3Var4Popup1)].Add(2, idfaAttText[4].Split('^').ToList());
        }
    }
    
    public class SourceSurveyRuntimeData
    {
        public int MinDays;
        public int MaxDays;
        public int AttStatus;
        public int GateDelaySecs;
        public int CoinReward;
        public List<string> Texts;
        public List<string> TextsV2;
        public List<OptionTextAndTracking> OptionsV2;

        public SourceSurveyRuntimeData(List<string> data)
        {
            if (data.Count > 5)
            {
                int.TryParse(data[0], out MinDays);
                int.TryParse(data[1], out MaxDays);
                int.TryParse(data[2], out AttStatus);
                int.TryParse(data[3], out GateDelaySecs);
                int.TryParse(data[4], out CoinReward);
                Texts = data[5].Split('^').ToList();

                if (data.Count > 7)
                {
                    TextsV2 = data[6].Split('^').ToList();
                    var ots = data[7].Split('$');
                    OptionsV2 = new List<OptionTextAndTracking>();

                    foreach (var textAndTracking in ots)
                    {
                        var splitString = textAndTracking.Split('^');
                        if (splitString.Length > 1)
                            OptionsV2.Add(new OptionTextAndTracking(splitString[0], splitString[1]));
                    }
                }
            }
        }

        public struct OptionTextAndTracking
        {
            public string OptionText;
            public string Tracking;

            public OptionTextAndTracking(string one, string two)
            {
                OptionText = one;
                Tracking = two;
            }
        }
    }
    #endregion
    #region Root Objects
    private static SourceSurveyRuntimeData sourceSurveyData;
    public static SourceSurveyRuntimeData SourceSurveyData => sourceSurveyData ??= new SourceSurveyRuntimeData(Runtime.SourceSurveyRuntime);
    private static IosIdfaV3Data _gameData;

    public static IosIdfaV3Data GameData
    {
        get
        {
            if (_gameData == null) _gameData = new IosIdfaV3Data();
            if (_gameData.Loaded == false)
            {
                _gameData.LoadFromString(Game.IosIdfaV3Data);
                _gameData.Loaded = true;

                return _gameData;
            }

            CheckAndMakeRuntimeData();
            return _gameData;
        }
    }

    private static void CheckAndMakeRuntimeData()
    {
        if (_runtimeData.Count < 1)
        {
            var idfaAttV2 = Runtime.IdfaAttV2;
            if (idfaAttV2.Count > 0)
            {
                for (var i = 0; i < idfaAttV2[0].Count; i++)
                {
                    var tempList = new List<string>();
                    
                    foreach (var tempL in idfaAttV2)
                    {
                        tempList.Add(tempL[i]);
                    }
                    
                    _runtimeData.Add(new IdfaV3RuntimeData(tempList));
                }
            }
            else
            {
                _runtimeData = new List<IdfaV3RuntimeData>();
                foreach (var list in runtimeDefaultsAtts)
                {
                    _runtimeData.Add(new IdfaV3RuntimeData(list));
                }
            }
        }

        if (_runtimeText.Count < 1)
        {
            var idfaAttTextV2 = Runtime.IdfaAttTextV2;
            if (idfaAttTextV2.Count > 0)
            {
                for (var i = 0; i < idfaAttTextV2[0].Count; i++)
                {
                    var tempList = new List<string>();
                    
                    foreach (var tempL in idfaAttTextV2)
                    {
                        tempList.Add(tempL[i]);
                    }
                    
                    _runtimeText.Add(new IdfaV3RuntimeText(tempList));
                }
            }
            else
            {
                _runtimeText = new List<IdfaV3RuntimeText>();
                foreach (var list in RuntimeDefaultsAttvs)
                {
                    _runtimeText.Add(new IdfaV3RuntimeText(list));
                }
            }
        }
    }

    private static readonly List<List<string>> runtimeDefaultsAtts = new List<List<string>>
    {
        //Var 1
        new List<string>
        {
            "0", //ShowIntermediatePopup
            "1", //HardGatePopup
            "14", //MaximumDaysLimit
            "0", //MinimumDaysLimit
            "1", //DaysCd
            "0", //MinimumTtcRequirement
            "5", //MovesCD
            "3", //MaxViews
            "-1", //GateDelaySecs
            "0", //MinInstallTimeStamp
            "14.5", //MinOSVersion
            "0" //ShowProgressBar
        },
        //Var 2
        new List<string>
        {
            "1", //ShowIntermediatePopup
            "1", //HardGatePopup
            "14", //MaximumDaysLimit
            "0", //MinimumDaysLimit
            "1", //DaysCd
            "0", //MinimumTtcRequirement
            "5", //MovesCD
            "3", //MaxViews
            "-1", //GateDelaySecs
            "0", //MinInstallTimeStamp
            "14.5",//MinOSVersion
            "0" //ShowProgressBar
        },
        //Var 3
        new List<string>
        {
            "0", //ShowIntermediatePopup
            "1", //HardGatePopup
            "14", //MaximumDaysLimit
            "0", //MinimumDaysLimit
            "1", //DaysCd
            "0", //MinimumTtcRequirement
            "5", //MovesCD
            "3", //MaxViews
            "0", //GateDelaySecs
            "0", //MinInstallTimeStamp
            "14.5",//MinOSVersion
            "0" //ShowProgressBar
        },
        //Var 4
        new List<string>
        {
            "1", //ShowIntermediatePopup
            "1", //HardGatePopup
            "14", //MaximumDaysLimit
            "0", //MinimumDaysLimit
            "1", //DaysCd
            "0", //MinimumTtcRequirement
            "5", //MovesCD
            "3", //MaxViews
            "-1", //GateDelaySecs
            "0", //MinInstallTimeStamp
            "14.5",//MinOSVersion
            "0" //ShowProgressBar
        }
    };

    private static readonly List<List<string>> RuntimeDefaultsAttvs = new List<List<string>> {
        //Var 1
        new List<string>
        {
            "Help keep Word Wars^FREE!^Allow Tracking on the next screen to help keep WordWars for FREE!^Continue^No thanks",
            "Help keep Word Wars^FREE!^Please Tap Allow^Don’t miss out on a customized personalized and tailored app experience",
            "Help keep Word Wars FREE!^This is an ad supported game. We use the following information to deliver relevant ads to you to you^Please allow on the next screen and help keep this game FREE^Continue^No thanks^You can update your choice in Settings at any times times",
            "Help keep Word Wars FREE!^This is an ad supported game. We use the following information to deliver relevant ads to you to you^Please allow on the next screen and help keep this game FREE^Continue^No thanks^You can update your choice in Settings at any times times",
            "Help keep Word Wars FREE!^This is an ad supported game. We use the following information to deliver relevant ads to you to you^Please allow on the next screen and help keep this game FREE^Continue^No thanks^You can update your choice in Settings at any times times"
        },
        //Var 2
        new List<string>
        {
            "Help keep Word Wars^FREE!^Ads let you play this game for free^Allow Tracking on the next screen to keep playing WordWars for FREE!^You can update your choice in the Settings anytime^Continue!^No thanks",
            "Help keep Word Wars^FREEE!^Please Tap Allows^Don’t miss out on a customized personalized and tailored app experience",
            "Help keep Word Wars FREE!^This is an ad supported games. We use the following information to deliver relevant ads to you to you^Please allow on the next screen and keep this game FREE^Continue^No thanks^You can update your choice in Settings at any times times",
            "Help keep Word Wars FREE!^This is an ad supported games. We use the following information to deliver relevant ads to you to you^Please allow on the next screen and keep this game FREE^Continue^No thanks^You can update your choice in Settings at any times times",
            "Help keep Word Wars FREE!^This is an ad supported games. We use the following information to deliver relevant ads to you to you^Please allow on the next screen and keep this game FREE^Continue^No thanks^You can update your choice in Settings at any times times"
        },
        //Var 3
        new List<string>
        {
            "Help keep Word Wars^FREE!^Please Tap Allow^Don’t miss out on a customized personalized and tailored app experience",
            "Help keep Word Wars^FREE!^Please Tap Allow^Don’t miss out on a customized personalized and tailored app experience",
            "Help keep Word Wars^FREE!^If you’d like to play Word Wars for FREE please Allow Tracking on the next screen^Continue^No thanks",
            "Help keep Word Wars^FREE!^If you’d like to play Word Wars for FREE please Allow Tracking on the next screen^Continue^No thanks",
            "Help keep Word Wars^FREE!^If you’d like to play Word Wars for FREE please Allow Tracking on the next screen^Continue^No thanks"
        },
        //Var 4
        new List<string>
        {
            "Help keep Word Wars^FREE!^Allow Tracking on the next screen to help keep WordWars FREE!^Continue^No thanks^You can update your choice in the Settings at any time",
            "Help keep Word Wars^FREE!^Please Tap Allow^Don’t miss out on a customized personalized and tailored app experience",
            "You are on iOS 14.5^This version of iOS requires us to ask your permission to use some device info to^Please tap Allow on the next screen^NEXT^No thanks^You can update your choice in Settings at any times times",
            "You are on iOS 14.5^This version of iOS requires us to ask your permission to use some device info to^Please tap Allow on the next screen^NEXT^No thanks^You can update your choice in Settings at any times times",
            "You are on iOS 14.5^This version of iOS requires us to ask your permission to use some device info to^Please tap Allow on the next screen^NEXT^No thanks^You can update your choice in Settings at any times times"
        }
    };

    private static List<IdfaV3RuntimeData> _runtimeData = new List<IdfaV3RuntimeData>();
    private static List<IdfaV3RuntimeText> _runtimeText = new List<IdfaV3RuntimeText>();
    public static IdfaV3RuntimeText RuntimeText => _runtimeText[Variant - 1];
    public static IdfaV3RuntimeData RuntimeData => _runtimeData[Variant - 1];
    #endregion

    #region Root Functions

    private static bool CanShowAttFlow => OSHasAttStatus && IosIDFAV2.CurrentAttStatus == IosIDFAV2.AttStatus.NotDetermined;
    public static int Variant => Experiments.IosIdfaV3;

    public static bool IsEnabled() => PSUtil.GetPlatform() == 1 && Variant > 0 && IosIDFAV2.OSSupportsATT;

    private static bool OSHasAttStatus
    {
        get
        {
#if UNITY_IOS
            try
            {
                if (IosIDFAV2.AttStatusSupported == false) return false;

                var currentIosVersion = Regex.Replace(SystemInfo.operatingSystem,
                    "^\\D*(\\d+(\\.\\d+)?).*$",
                    "$1");

                if (double.TryParse(currentIosVersion, out var ss) == false)
                {
                    return false;
                }

                double.TryParse(RuntimeData.MinOSVersion, out var minOsVersion);
                return ss >= minOsVersion;
            }
            catch (Exception)
            {
                return false;
            }
#elif UNITY_ANDROID
            return false;
#else
            return false;
#endif
        }
    }

    public static bool CheckAndShowHardGatedPopup()
    {
        return GameData.HardGate && CanShowPopup();
    }

    public static bool ShowIDFAV3Popup()
    {
        if (GameData.StepHardGate == 0)
        {
            GameData.HardGate = false;
            if (Variant == 1)
                PSScreenManager.ShowPopup<IosIdfaV3Var1Popup1>();
            else if (Variant == 2)
                PSScreenManager.ShowPopup<IosIdfaV3Var2Popup3>();
            else if (Variant == 3)
                PSScreenManager.ShowPopup<IosIdfaV3Var3Popup1>();
            else if (Variant == 4)
                PSScreenManager.ShowPopup<IosIdfaV3Var4Popup1>();
        }
        else
        {
            GameData.HardGate = false;
            if (Variant == 1)
                PSScreenManager.ShowPopup<IosIdfaV3Var1Popup3>();
            else if (Variant == 2)
                PSScreenManager.ShowPopup<IosIdfaV3Var2Popup3>();
            else if (Variant == 4)
                PSScreenManager.ShowPopup<IosIdfaV3NoBgAttPopup>();
        }
        return true;
    }

    public static bool CanShowPopup()
    {
        if (!(IsEnabled() && !GameData.CompletedIdfaFlows && !Game.CompletedAttIdfa && OSHasAttStatus)) return false;
        
        long.TryParse(Game.Created, out var installTime);

        return Variant > 0 && CanShowAttFlow && Game.DaysSinceInstall >= RuntimeData.MinimumDaysLimit
                           && Game.DaysSinceInstall < RuntimeData.MaximumDaysLimit &&
                           Game.TotalTurnCount >= RuntimeData.MinimumTtcRequirement
                           && installTime >= RuntimeData.MinInstallTimeStamp
                           && GameData.LastShownTs + (long)(RuntimeData.DaysCd * 24 * 60 * 60) <
                           PSUtil.GetCurrentTimestamp()
                           && (GameData.ViewsCount == 0 || GameData.ViewsCount < RuntimeData.MaxViews &&
                               !(GameData.TtcLastShownAt + RuntimeData.MovesCooldown > Game.TotalTurnCount));
    }

    public static bool CheckAndShowPopup()
    {
        CheckAndMakeRuntimeData();
        
        if (!(IsEnabled() && !GameData.CompletedIdfaFlows && !Game.CompletedAttIdfa && OSHasAttStatus)) return false;
        
        long.TryParse(Game.Created, out var installTime);

        UnityEngine.Debug.LogWarning(
            "IDFAV3: " + OSHasAttStatus + "," + PSUtil.IosDeviceVersionWithoutPatch + "," +
            RuntimeData.MinOSVersion + "\n" + JsonConvert.SerializeObject(RuntimeData) + "\n" +
            (Game.DaysSinceInstall >= RuntimeData.MinimumDaysLimit) + "\n" +
            (Game.DaysSinceInstall < RuntimeData.MaximumDaysLimit) + "\n" +
            (Game.TotalTurnCount >= RuntimeData.MinimumTtcRequirement) + "\n" +
            (installTime >= RuntimeData.MinInstallTimeStamp) + "\n");

        if (CanShowAttFlow && Game.DaysSinceInstall >= RuntimeData.MinimumDaysLimit
            && Game.DaysSinceInstall < RuntimeData.MaximumDaysLimit &&
            Game.TotalTurnCount >= RuntimeData.MinimumTtcRequirement
            && installTime >= RuntimeData.MinInstallTimeStamp
            && GameData.LastShownTs + (long)(RuntimeData.DaysCd * 24 * 60 * 60) < PSUtil.GetCurrentTimestamp()
            && (GameData.ViewsCount == 0 || GameData.ViewsCount < RuntimeData.MaxViews &&
                !(GameData.TtcLastShownAt + RuntimeData.MovesCooldown > Game.TotalTurnCount)))
        {
            if (Variant == 1)
            {
                if (!RuntimeData.ShowIntermediatePopup)
                    PSScreenManager.ShowPopup<IosIdfaV3Var1AttPopup>();
                else
                    PSScreenManager.ShowPopup<IosIdfaV3Var1Popup1>();
                return true;
            }

            if (Variant == 2)
            {
                if (!RuntimeData.ShowIntermediatePopup)
                    PSScreenManager.ShowPopup<IosIdfaV3Var2AttPopup>();
                else
                    PSScreenManager.ShowPopup<IosIdfaV3Var2Popup3>();
                return true;
            }

            if (Variant == 3)
            {
                if (!RuntimeData.ShowIntermediatePopup)
                    PSScreenManager.ShowPopup<IosIdfaV3NoBgAttPopup>();
                else
                    PSScreenManager.ShowPopup<IosIdfaV3Var3Popup1>();
                return true;
            }

            if (Variant == 4)
            {
                if (!RuntimeData.ShowIntermediatePopup)
                    PSScreenManager.ShowPopup<IosIdfaV3NoBgAttPopup>();
                else
                    PSScreenManager.ShowPopup<IosIdfaV3Var4Popup1>();
                return true;
            }
        }

        
        return false;
    }

    #endregion

    public static bool CheckAndShowSourceSurvey()
    {
        if (Experiments.SourceSurvey <= 0 || GameData.SeenSurvey)
            return false;
        
        if (Game.DaysSinceInstall >= SourceSurveyData.MinDays && Game.DaysSinceInstall < SourceSurveyData.MaxDays)
        {
            return true;
        }

        return false;
    }

    public static void GrantSourceSurveyReward()
    {
        var reward = SourceSurveyData.CoinReward;
        Economy.AddCash(reward);
        Track.TrackCounter("cash", "earn", "source_survey", "auto_grant", Economy.TotalCash.ToString(), reward.ToString(), "", "", "");
        Track.TrackCounter("dialog", "", "", "source_survey_complete", "view", "", "", "", "");

        UIController.instance.ShowCoinToaster(SourceSurveyData.TextsV2[2].Replace("{qty}", reward.ToString()), CoinToaster.Type.COINS, 2f, false, true);
        commonInfra.Unity.PSThreadDispatcher.InvokeOnMainThread(GameEvents.RaiseOnRefreshEconomyWithAnim, 3f, 0f, true, false);
    }
}
