/*
 * Builds a preset two-player game from the action's parameters and hands it to the UI.
 * GameActionLogic creates the game, returns the letters it drew to the bag, sets both scores,
 * takes the given bot and player letters from the bag, syncs the rack and bag, writes two opening
 * words onto the grid, then calls ContinueGame.
 */
using System.Collections;
using System.Collections.Generic;

public class CreateFtueGameAction : GameAction
{
    /// <summary>
    /// Runs in one step and marks itself complete at once, so the sequence waits on nothing this
    /// action starts.
    /// </summary>
    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        string profileId = param1;
        // If the profile lookup yields null, no game is created and no error is raised.
        ProfileData opponentProfile = ProfileManager.GetProfileData(profileId, false);

        if (opponentProfile != null)
        {
            MultiPlayerGame newGame = new MultiPlayerGame();
            // Experiments.D0Ftue equal to 2 selects the MxM grid; any other value selects WxW.
            GRIDTYPE gameType = Experiments.D0Ftue == 2 ? GRIDTYPE.MxM : GRIDTYPE.WxW;
            newGame.CreateNewGame(opponentProfile.RefId, opponentProfile.FbId, opponentProfile.Name, gameType, false, 0);

            //consume back all bot and player rack
            ConsumeBackLetters(newGame, newGame.Rack);
            ConsumeBackLetters(newGame, newGame.BotRack);

            //neeed to reinit because CreateNewGame randomly consumes some letters
            newGame.BotRack = "";

            //adjust turn count to 2
            newGame.TurnCount += 2;
            
            // param2 needs at least three ':'-separated parts or indexing throws; for "ABC:12:9"
            // the bot tiles are ABC, own sc becomes 12, opponent sc 9, and those same texts are
            // appended to each sl.
            string[] initMove = param2.Split(':');
            newGame.GetOpponentInfo()["sc"] = initMove[2];
            newGame.GetSelfInfo()["sc"] = initMove[1];

            newGame.GetOpponentInfo()["sl"] += initMove[2];
            newGame.GetSelfInfo()["sl"] += initMove[1];

            string botTiles = initMove[0];
            ConsumeLetters(newGame, botTiles);

            // param3 becomes the player's rack and its letters are then taken from the bag, so the
            // bag accounts for both racks.
            newGame.Rack = param3;
            ConsumeLetters(newGame, newGame.Rack);

            //sync rack and letterbag
            newGame.SetOpponentRack();
            newGame.UpdateLetterBag();

            CreateGrid(newGame);
            UIController.instance.ContinueGame(newGame);
        }
    }

    private void CreateGrid(MultiPlayerGame mpGame)
    {
        // Puts WORD across and WARS down through the centre, sharing the R; cell ids are row *
        // gridDim + column. With gridDim 15, centerTile is 7: WORD fills row 7 columns 5 to 8
        // (start 110), WARS fills column 7 rows 5 to 8 (start 82).
        int centerTile = (mpGame.gridDim - 1) / 2;
        List<int> newLetters = new List<int>();
        //player 2 first word
        mpGame.GridClone[centerTile, centerTile - 2] = 'W';
        mpGame.GridClone[centerTile, centerTile - 1] = 'O';
        mpGame.GridClone[centerTile, centerTile] = 'R';
        mpGame.GridClone[centerTile, centerTile + 1] = 'D';
        //player 1 first word
        mpGame.GridClone[centerTile - 2, centerTile] = 'W';
        mpGame.GridClone[centerTile - 1, centerTile] = 'A';
        mpGame.GridClone[centerTile + 1, centerTile] = 'S';
        //set new letter ids
        newLetters.Add((mpGame.gridDim * (centerTile - 2) + (centerTile)));
        newLetters.Add((mpGame.gridDim * (centerTile - 1) + (centerTile)));
        newLetters.Add((mpGame.gridDim * (centerTile + 1) + (centerTile)));
        newLetters.Add((mpGame.gridDim * (centerTile + 1)) + (centerTile));
        //set wordlist ids
        mpGame.Player2Info["wl"] += WordListManager.GetWordId("WARS").ToString();
        mpGame.Player1Info["wl"] += WordListManager.GetWordId("WORD").ToString();
        //word info -> wordid, start position, horizontal(0) or vertical (1)
        int startPos2 = mpGame.gridDim * centerTile + (centerTile - 2);
        int startPos1 = mpGame.gridDim * (centerTile - 2) + centerTile;
        string wordpos2 = WordListManager.GetWordId("WORD").ToString() + "$" + startPos2.ToString() + "$" + 0;
        string wordpos1 = WordListManager.GetWordId("WARS").ToString() + "$" + startPos1.ToString() + "$" + 1;
        mpGame.Player1Info["wi"] += wordpos2;
        mpGame.Player2Info["wi"] += wordpos1;
        //match state
        mpGame.NewLetterIds = newLetters.ToArray();
        mpGame.GridMatrix = mpGame.GridClone;
        mpGame.EncodeGrid();
    }

    /// <summary>
    /// Removes each character from the alphabet one at a time, then refreshes the bag once; an
    /// empty string only refreshes the bag.
    /// </summary>
    private void ConsumeLetters(MultiPlayerGame mpGame, string letters)
    {
        for (int i = 0; i < letters.Length; i++)
        {
            var letter = letters[i];
            mpGame.Alphabet.ConsumeLetter(letter.ToString());
        }
        mpGame.UpdateLetterBag();
    }

    /// <summary>
    /// Returns each character to the alphabet, undoing letters taken earlier, then refreshes the
    /// bag.
    /// </summary>
    private void ConsumeBackLetters(MultiPlayerGame mpGame, string letters)
    {
        for (int i = 0; i < letters.Length; i++)
        {
            var letter = letters[i];
            mpGame.Alphabet.ConsumeLetterBack(letter.ToString());
        }
        mpGame.UpdateLetterBag();
    }
}
