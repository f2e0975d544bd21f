/*
 * Debug dashboard popup that shows editable player values and writes them back to game state.
 * PostShow fills each input from Game, PowerupDataManager and the blocked-by list. SaveClicked
 * parses the inputs back into Game and Economy, then pushes the user object through
 * ExperimentWrapper. The remaining buttons raise test exceptions, reset or finish the current solo
 * game, and call named methods on an Android Java class.
 */
using System;
using Firebase;
using Firebase.Crashlytics;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IngameDashboardPopup : PopupScreen
{
    // General Tab
    [SerializeField] TMP_InputField cashIncrement;
    [SerializeField] TMP_InputField cashDecrement;
    [SerializeField] TMP_InputField totalTurnCount, silverMysteryBoxCount, goldMysteryBoxCount, bronzeMysteryBoxCount;
    [SerializeField] TMP_InputField wordRadarCount, superSwapCount, allianceCount;

    [SerializeField] TMP_InputField chatMuteVariant, economyVariant;
    [SerializeField] TMP_InputField blockedByCount, blockedByList;
    [SerializeField] Toggle adminUnblock;
    [SerializeField] GameObject radio;

    public void CloseClicked()
    {
        CheckHide();
    }

    public override void PostShow()
    {
        // Cash fields start at "0" on every show, which SaveFeilds reads as leaving the economy
        // value unchanged.
        cashDecrement.text = "0";
        cashIncrement.text = "0";

        totalTurnCount.text = Game.TotalTurnCount.ToString();

        // MysteryBoxList is indexed by the reward-type enum value, so its slots must follow the
        // MysteryBoxRewardType order.
        silverMysteryBoxCount.text = Game.MysteryBoxList[(int) ShopItemView.MysteryBoxRewardType.Silver].ToString();
        goldMysteryBoxCount.text = Game.MysteryBoxList[(int) ShopItemView.MysteryBoxRewardType.Gold].ToString();
        bronzeMysteryBoxCount.text = Game.MysteryBoxList[(int) ShopItemView.MysteryBoxRewardType.Bronze].ToString();

        wordRadarCount.text = PowerupDataManager.GetPowerupCount(PowerupTypes.WordRadar).ToString();
        superSwapCount.text = PowerupDataManager.GetPowerupCount(PowerupTypes.SuperSwap).ToString();
        allianceCount.text = PowerupDataManager.GetPowerupCount(PowerupTypes.Alliance).ToString();

        blockedByCount.text = Game.BlockedByRefids.Count.ToString();

        adminUnblock.isOn = Game.AdminUnblock;
        ChangeRadioState();
        
        // Refids are joined with "|", the same separator SaveFeilds splits on, so the list text
        // round-trips.
        blockedByList.text = PSUtil.ConvertStringHashsetToString(Game.BlockedByRefids, "|");
        // Raises Firebase logging to Debug for the rest of the session; nothing here lowers it
        // again.
        FirebaseApp.LogLevel = LogLevel.Debug;
    }

    public void ChangeRadioState()
    {
        // Ties the radio object's visibility to the toggle; PostShow calls it so the initial state
        // matches.
        radio.SetActive(adminUnblock.isOn);
    }

    void SaveFeilds()
    {
        // Convert.ToInt32 throws FormatException on non-numeric or empty text and
        // OverflowException outside the int range. Such an exception stops SaveClicked before
        // CheckHide.
        int cashInc = Convert.ToInt32(cashIncrement.text);
        int cashDec = Convert.ToInt32(cashDecrement.text);
        // Zero skips the write, so this screen can only set these amounts to nonzero values.
        if (cashInc != 0) Economy.CashIncrement = cashInc;
        if (cashDec != 0) Economy.CashDecrement = cashDec;
        Game.TotalTurnCount = Convert.ToInt32(totalTurnCount.text);
        Game.MysteryBoxList[(int) ShopItemView.MysteryBoxRewardType.Bronze] = Convert.ToInt32(bronzeMysteryBoxCount.text);
        Game.MysteryBoxList[(int) ShopItemView.MysteryBoxRewardType.Silver] = Convert.ToInt32(silverMysteryBoxCount.text);
        Game.MysteryBoxList[(int) ShopItemView.MysteryBoxRewardType.Gold] = Convert.ToInt32(goldMysteryBoxCount.text);

        // Powerup counts are written to Game fields, while PostShow read them through
        // PowerupDataManager.GetPowerupCount.
        Game.PowerupSuperSwapCount = Convert.ToInt32(superSwapCount.text);
        Game.PowerupWordRadarCount = Convert.ToInt32(wordRadarCount.text);
        Game.PowerupAllianceCount = Convert.ToInt32(allianceCount.text);
        Game.BlockedByRefids = PSUtil.ConvertStringToStringHashset(blockedByList.text, "|");
        Game.AdminUnblock = adminUnblock.isOn;

        // Runs after all fields are written, so the update carries the edited values.
        ExperimentWrapper.UpdateUserObject(true);
    }

    public void SaveClicked()
    {
        SaveFeilds();
        CheckHide();
    }

    public void TestCrashlytics()
    {
        // Hands the exception to the manager without throwing it, so the app keeps running.
        FirebaseCrashlyticsManager.LogException(new Exception("This is a test exception!"));
    }
    
    public void ResetSoloClicked()
    {
        SoloPlayManager.ExpireAndResetCurrentSeries();
    }

    public void WinCurrentSoloClicked()
    {
        var soloGame = UIController.instance.GetCurrentSoloPlayGame();

        // GameStatus becomes 1 when Player1RefId carries the marker text and 2 otherwise. GameOver
        // then processes the game with that status.
        if (soloGame.Player1RefId.Contains("%SOLOPLAY%"))
        {
            soloGame.GameStatus = 1;
        }
        else
        {
            soloGame.GameStatus = 2;
        }

        GameController.data.GameOver(soloGame);
    }

    public void OnNativeCrashClick()
    {
        // Each of these buttons creates an instance of the Java class and calls the named method
        // on it. The using block disposes the Java reference afterwards, and AndroidJavaObject
        // needs an Android runtime to work.
        using (AndroidJavaObject javaObject = new AndroidJavaObject("unitynotification.Util"))
        {
            javaObject.Call("Crash");
        }
    }
    
    public void OnNativeBackgroundCrashClick()
    {
        using (AndroidJavaObject javaObject = new AndroidJavaObject("unitynotification.Util"))
        {
            javaObject.Call("BackgroundCrash");
        }
    }
    
    public void OnNDKCrashClick()
    {
        using (AndroidJavaObject javaObject = new AndroidJavaObject("unitynotification.Util"))
        {
            javaObject.Call("NdkCrash");
        }
    }
    
    public void OnANRClick()
    {
        using (AndroidJavaObject javaObject = new AndroidJavaObject("unitynotification.Util"))
        {
            javaObject.Call("AnrCrash");
        }
    }
    
    public void CreateException()
    {
        // Int32.Parse throws FormatException for this non-numeric text, so the button handler ends
        // with an uncaught exception.
        Int32.Parse("asdsad");
    }
}
