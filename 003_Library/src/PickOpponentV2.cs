/*
 * Handles the play action on the opponent-picking list screen: it either starts games at once or
 * routes to a how-to-play screen. CreateGamesOnPlay opens one game per selected player plus bot
 * requests up to a total of three. It also adjusts the screen layout after a Facebook login.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PickOpponentV2 : FtueListScreen
{
	
	public static bool playClicked = false;
	
    public void PlayClicked()
	{
		// Set before the internet check, so it stays true even when the tap is rejected for being
		// offline.
		playClicked = true;
        if(!UIController.instance.CheckForInternet() )
        {
            UIController.instance.ShowInPlayNotif(String.Empty,"noInternet");
            return;
        }

		Track.TrackCounter ("ftue","first_screen", "play",  "", "", "", SelectedPlayerInfo.Count.ToString (), "", "");
		SoundController.data.playTap ();
        instance.HideFtueListScreen(false);
		if (Runtime.HowToPlayV4Flow == 1)
		{
			FTUE.instance.HideFTUE();
        	CreateGamesOnPlay();
		}
		else
		{
			if (Experiments.HowToPlay == 1)
			{
				PSScreenManager.ShowScreen<HowToPlayV4> ();
			}
			else
			{
				PSScreenManager.ShowScreen<HowToPlayV3> ();
			}
		}
		
    }

    public void CreateGamesWithSelectedPlayers()
    {
		// Bots fill the count up to three: one selected player gives 3 - 1 = 2 bot requests; three
		// or more give zero or less, and none are sent.
		int botCount = 3 - SelectedPlayerInfo.Count;
		int i = 0;
		int multiPlayerLimit = 0;

		foreach (var info in SelectedPlayerInfo)
		{
            ProfileData profile = ProfileManager.GetProfileData(info);
            Library.PlayerInfo playerInfo = new Library.PlayerInfo(profile.Name, profile.FbId, profile.RefId);
			// Only the first selected player's game becomes the current game with its start screen
			// shown; the rest are created and synced to the server in the background.
			if(multiPlayerLimit==0)
			{
				CreateMpGame(playerInfo, true);
			}
			else
			{
				CreateMpGame(playerInfo, false);
			}
			multiPlayerLimit++;
		}
		if(botCount>0)
            SendBotGameRequest(botCount);
    }

    public static void SendBotGameRequest(int count)
    {
        for (int i = 0; i < count; i++)
            UIController.instance.SendRequestForBotGame();
	}

    private void CreateMpGame(Library.PlayerInfo info, bool showGameStartScreen = false)
    {
        MultiPlayerGame game = new MultiPlayerGame();

        game.CreateNewGame(info.RefId, info.FbId, info.Name, GRIDTYPE.CLASSIC,false);
	if(showGameStartScreen)
        {
            GameController.currentGame = game;
            UIController.instance.ShowGameStartScreen(game, 0);
        }
	else
        {
		game.syncToServer(false,false,false);
        }
    }

	public void CreateGamesOnPlay(){
	    if(SelectedPlayerInfo.Count > 0 && playClicked)
        {
            CreateGamesWithSelectedPlayers();
        }
        else
        {
            // Used when no players are selected or play was never clicked: one random game and two
            // bot requests.
            UIController.instance.StartRandomGame();
            SendBotGameRequest(2);
        }
        
   }

   public static void OnSuccessfulFacebookLogin()
    {
        if (instance == null)
            return;

        if (!Experiments.D0FtueFlow && PlayerPrefs.HasKey("FTUE_MID_RESUME") && Experiments.NextGameAutoPopup != 0 && Runtime.PickOpponent == 1)
        {
            instance.extendedHeader.SetActive(false);
            (instance.scrollView).GetComponent<RectTransform>().offsetMax = new Vector2(instance.scrollView.offsetMax.x, -185);
            return;
        }
        else if (Runtime.PickOpponent == 0 || Experiments.NextGameAutoPopup == 0)
        {
            instance.fbLoginPanel.SetActive(false);
        }
    }
	
	public override void HardwareBackButtonPressed(){
            
        }
}
