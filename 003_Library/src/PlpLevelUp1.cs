/*
 * Shows the level-1 popup once, pausing the game and turning its camera off while it is open.
 * CanShow checks the seen flag, and DoBeforeHide sets it and resumes the game, so any way of
 * hiding marks it seen.
 */
using WELREREN;
using UnityEngine;
using WellaLor;

public class PlpLevelUp1 : PopupScreen
{

    public static bool CanShow()
    {
        return LevelProgressionManager.CurrentLevel == 1 && !LevelProgressionManager.ManagerData.IsLvl1FtuePopupSeen;
    }

    public override void PostShow()
    {
        // GameController.data is null when no game board is loaded, in which case pause and camera
        // are left alone.
        if(GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }
        
        Track.TrackCounter(TrackingCategory.Dialog, "",
            "", "reach_level_2", TrackingTag.View, "",
            TrackingMetadata.SystemTriggered,"","");
    }

    public override void DoBeforeHide()
    {
        LevelProgressionManager.ManagerData.IsLvl1FtuePopupSeen = true;
        if(GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }

    public void Close()
    {
        SoundController.data.playTap();
            
        Track.TrackCounter(TrackingCategory.Dialog, "",
            "", "reach_level_2", TrackingTag.GotIt, "",
            TrackingMetadata.SystemTriggered,"","");
        CheckHide();
    }
}
