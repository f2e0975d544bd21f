/*
 * Announces the free premium tile rack perk for the current game. CanShowPopupOnGameboard checks
 * that the game's id is in the activated list. PostShow removes that id, so the popup shows once
 * per activation, and pauses the game until DoBeforeHide resumes it. PostShow needs
 * GameController.currentGame to be set.
 */
using WellaLor;

public class TileRackPerkUnlocked : PopupScreen
{
    public void Click()
    {
        CheckHide();
    }

    public override void PostShow()
    {
        LevelProgressionManager.ManagerData.FreePremiumTileRackPerkActivatedGameIds.Remove(GameController.currentGame.GameId);
        if(GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }
        
        Track.TrackCounter(TrackingCategory.Dialog, "",
            "tile_rack", "perk_activated", TrackingTag.View, "",
            "","","");
    }

    /// <summary>
    /// Asks listeners to refill the tile rack. Nothing in this class calls it.
    /// </summary>
    public void UpdateTileRack()
    {
        GameEvents.RaiseFillTiles();
    }
    
    public override void DoBeforeHide()
    {
        if(GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }

    public static bool CanShowPopupOnGameboard()
    {
        return GameController.IsCurrentGameInProgress
               && LevelProgressionManager.IsFeatureOn
               && LevelProgressionManager.ManagerData.FreePremiumTileRackPerkActivatedGameIds.Contains(GameController.currentGame.GameId);
    }

    public override void HardwareBackButtonPressed()
    {
    }
}
