/*
 * Store screen that feeds its coin and power-up sections. Initialize and any
 * RaiseOnInAppInitialised call run Init, which starts purchasing setup, appends this screen, the
 * coin prefab, the coins counter and the power-up counter container to the incoming arguments, and
 * rebroadcasts them on onStoreScreenV2Initialised for the scroll list and power-up container.
 * Static helpers decide whether rewarded videos for power-ups or coins are currently allowed.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;

public class StoreScreenV2 : TweenedScreen
{
    #region GAMEOBJECT REFERENCES
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private GameObject coinsCounterObj;
    [SerializeField]
    private GameObject powerupContainerObj;
    public GameObject rewardsStickyPanel;
    #endregion

    #region PREFAB REFERENCES
    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField]
    private GameObject coinPrefab;
    #endregion
    
    public const string PLAYERPREF_KEY_STORE_SCREEN_VISIT = "FIRST_TIME_STORE_SCREEN_VISIT";

    public delegate void OnStoreScreenV2Initialised(params object[] args);
    public static OnStoreScreenV2Initialised onStoreScreenV2Initialised;

    public delegate void OnInAppInitialised(params object[] args);
    public static OnInAppInitialised onInAppInitialised;

    public static void RaiseOnStoreScreenV2Initialised(params object[] args) => onStoreScreenV2Initialised?.Invoke(args);

    public static void RaiseOnInAppInitialised(params object[] args) => onInAppInitialised?.Invoke(args);

    /// <summary>
    /// Set from the first Initialize argument when it is a string, otherwise null; shared by all
    /// instances.
    /// </summary>
    private static string track_g = string.Empty;
    public static string TrackG { get => track_g; }

    private void Awake()
    {
        onInAppInitialised += Init;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        Init(parameters);
        track_g = parameters[0] as string;
        AdNetwork.instance.CheckAndRequestRewardedVideo(3f);

        return base.Initialize(parameters);
    }

    private void Init(params object[] parameter)
    {
        IAPManager.instance.InitializePurchasing();

        // An empty array is rebroadcast unchanged, without the screen references that listeners
        // read by position.
        if (parameter.Length > 0)
        {
            // With one incoming argument the listeners' positions line up: 1 is this screen, 2 the
            // coin prefab, 3 the CoinsCounterObj and 4 the PowerUpCounterContainer.
            var _newParameters = parameter.ToList();
            _newParameters.Add(this);
            _newParameters.Add(coinPrefab);
            _newParameters.Add(coinsCounterObj.GetComponent<CoinsCounterObj>());
            _newParameters.Add(powerupContainerObj.GetComponent<PowerUpCounterContainer>());
            parameter = _newParameters.ToArray();
        }
        RaiseOnStoreScreenV2Initialised(parameter);

        coinsCounterObj.GetComponent<CoinsCounterObj>().Init(true);
        CheckAndSetPlayerPrefValue();
        GameEvents.RaiseOnGameInitialised();

        Track.TrackCounter("dialog", "", "", "store", "view", track_g);
    }

    public override void PostShow()
    {
        PspnW2eQuestDataManager.CheckAndGrantRewardsForXpromoInstall();
    }

    private void OnApplicationPause(bool pause)
    {
        // Repeats the PostShow check only on resume, not on pause.
        if (!pause)
        {
            PspnW2eQuestDataManager.CheckAndGrantRewardsForXpromoInstall();
        }
    }

    private void CheckAndSetPlayerPrefValue()
    {
        // Written only when absent, so an existing value is never reset.
        if (!PlayerPrefs.HasKey(PLAYERPREF_KEY_STORE_SCREEN_VISIT))
        {
            PlayerPrefs.SetInt(PLAYERPREF_KEY_STORE_SCREEN_VISIT, 0);
            PlayerPrefs.Save();
        }
    }

    public static bool CanWatchRewardedVideoForPowerups()
    {
        // Needs power-ups unlocked and the current timestamp strictly after the stored time.
        if (PowerupDataManager.ArePowerupsUnlocked() && PSUtil.GetCurrentTimestamp() > Game.LastPowerupRewardVideoWatchTime)
        {
            return true;
        }

        return false;
    }

    public static bool CanWatchRewardedVideoForCoins()
    {
        // Allowed once the cooldown, in hours times 3600, has passed since the first watch, or
        // while the watch count is below the maximum; a 24-hour cooldown needs 86400 more.
        if (PSUtil.GetCurrentTimestamp() >= Game.FirstCoinsRewardVideoWatchTime + Runtime.CoinRewardVideoCooldownTime * 3600d)
        {
            return true;
        }
        else if (Game.CoinsRewardVideoWatchCount < Runtime.CoinRewardVideoMaxWatchCount)
        {
            return true;
        }
        return false;
    }

    public override void HardwareBackButtonPressed()
    {
        base.HardwareBackButtonPressed();
        Track.TrackCounter("dialog", "", "", "store", "back");

    }

    private void OnDestroy()
    {
        onInAppInitialised -= Init;
    }
}
