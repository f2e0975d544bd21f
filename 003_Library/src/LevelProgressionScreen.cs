/*
 * Shows the level-progression map, one panel per level, scrolled to the player's current level,
 * with the XP count beside it. Initialize builds the panels and then waits until the end of that
 * frame before Init scrolls, fills the text, records the visit and logs a view event. On the first
 * visit ever, an info popup opens one second later. Button handlers play a tap, log the action and
 * then open the info popup, resume or start a game, or return to the game list.
 */
using UnityEngine;
using WELREREN;
using WellaLor;
using DG.Tweening;
using UnityEngine.Serialization;
using System.Collections;

public class LevelProgressionScreen : TweenedScreen
{
    [SerializeField] GameObject levelPrefab;
    [SerializeField] RectTransform content;

    [SerializeField] WELRERENText progressBarXp;
    
    GameObject    gb;
    
    public void InfoButtonClicked ()
    {
        SoundController.data.playTap();
        
        Track.TrackCounter("dialog", "", "", "progress_map", "info", "", "user_triggered", "", "");
        
        PSScreenManager.ShowPopupImmediate<HowToPlayInfo>("user_triggered");
    }

    public void KeepPlayingButtonClicked ()
    {
        SoundController.data.playTap();
        
        Track.TrackCounter("dialog", "", "", "progress_map", "play", "", "user_triggered", "", "");

        // Resumes the first game in UIController.ymList if that list has any entry; otherwise
        // starts a new game against a random opponent.
        if (UIController.ymList.Count != 0)
        {
            var game = UIController.ymList[0];
            UIController.instance.ContinueGame(game);
        }
        else
        {
            UIController.instance.StartRandomGame("start", "game", false, false, "random_opponent", "progress_map", false);
        }
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        InitializeLevelPanels();

        return base.Initialize(parameters);
    }

    public void InitializeLevelPanels()
    {
        // Building from the highest level down makes child 0 the top level's panel and the last
        // child level 1's panel; Init's child index relies on this order.
        for (int i = LevelProgressionConstants.ProgressionMapData.Count ; i > 0 ; i--)
        {
            LevelData levelData = LevelProgressionConstants.ProgressionMapData[i];
            gb = Instantiate(levelPrefab, content);
            gb.GetComponent<LevelPanel>().Init(i, levelData.RewardDesc);
        }

        StartCoroutine(InitializeScreen());    
    }

    private void Init()
    {
        // The child index is Count minus CurrentLevel: with 50 levels, level 1 maps to child 49
        // (the last) and level 50 to child 0. The content then moves by minus that panel's height
        // so the panel lines up with the view.
        float LevelHeight =  content.GetChild(LevelProgressionConstants.ProgressionMapData.Count - (LevelProgressionManager.CurrentLevel)).localPosition.y;
        content.DOLocalMoveY(-LevelHeight, 0);
        // The cast drops the fraction, so 37.6 of 80 shows as "37/80".
        progressBarXp.text = ((int)LevelProgressionManager.CurrentLevelProgress).ToString() + "/" + LevelProgressionManager.NextLevelTarget.ToString();
        CheckAndSetPlayerPrefValue();
        
        Track.TrackCounter("dialog", "", "", "progress_map", "view", "", "user_triggered", "", "");
    }

    private IEnumerator InitializeScreen()
    {
        // Waiting until the end of the frame in which the panels were instantiated means Init
        // reads their positions after that frame has run.
        yield return new WaitForEndOfFrame();
        Init();
    }
    
    public void BackButtonClicked ()
    {
        SoundController.data.playTap();
        
        Track.TrackCounter("dialog", "", "", "progress_map", "back", "", "user_triggered", "", "");
        
        UIController.instance.ShowMultipleGameScreen();
    }
    
    private void CheckAndSetPlayerPrefValue()
    {
        // The key is written and saved before the popup is scheduled, so later visits skip the
        // auto popup even if this one closes before it appears.
        if (!PlayerPrefs.HasKey(LevelProgressionConstants.PLAYERPREF_KEY_PROGRESS_MAP_VIEW))
        {
            PlayerPrefs.SetInt(LevelProgressionConstants.PLAYERPREF_KEY_PROGRESS_MAP_VIEW, 0);
            PlayerPrefs.Save();
            StartCoroutine(AutoPopInfoPopup());   
        }
    }

    IEnumerator AutoPopInfoPopup()
    {
        yield return new WaitForSeconds(1);
        PSScreenManager.ShowPopupImmediate<HowToPlayInfo>("system_triggered");
    }
}
