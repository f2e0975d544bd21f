/*
 * Shows a short intro screen before a WordStrike match, using the game object passed as the first
 * parameter to Initialize. PostShow fills both profile images, lights shield objects from the
 * counts in Runtime.WordStrikeMedalCount and may extend the game's turn timeout. After
 * SCREEN_SHOW_TIME seconds it opens WSGameboardScreen with the same game. Initialize must run
 * before PostShow, because every later step reads _startGame.
 */
using UnityEngine;

public class WSGameStartScreen : WellaLor.TweenedScreen
{
    private const float   SCREEN_SHOW_TIME   = 1.5f;
    private const long    TURN_TIMEOUT_INCREMENT = 2 ;

    [SerializeField] public QuestPanelProfileImage userImage;
    [SerializeField] public QuestPanelProfileImage oppImage;

    [SerializeField] public GameObject[] winShields;
    [SerializeField] public GameObject[] drawShields;
    [SerializeField] public GameObject[] loseShields;
    [SerializeField] public GameObject[] drawGreyShields;
    [SerializeField] public GameObject[] loseGreyShields;

    private WordStrike _startGame;

    public override WellaLor.BaseScreen Initialize(params object[] parameters) 
    {
        _startGame = (WordStrike) parameters[0];

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        show();
        SetShields();

        // The timeout timestamp grows by TURN_TIMEOUT_INCREMENT only when WordStrikeMoveTime is
        // not -1.
        if(Runtime.WordStrikeMoveTime != -1)
        {
            _startGame.TurnTimeoutTs += TURN_TIMEOUT_INCREMENT;
        }
        
        // The method is called by its string name, so renaming ShowGameSreen without changing this
        // string stops the gameboard from opening.
        Invoke("ShowGameSreen",SCREEN_SHOW_TIME);
    }

    public void show()
    {
        ProfileData player1 = ProfileManager.GetProfileData(_startGame.Player1Refid, false);
        ProfileData player2 = ProfileManager.GetProfileData(_startGame.Player2Refid, false);

        // A profile that cannot be found leaves that image as it was.
        if (player1 != null)
        {
            userImage.Setup(player1, false, "", true);
        }
        if (player2 != null)
        {
            oppImage.Setup(player2, false, "", true);
        }
    }

    private void ShowGameSreen()
    {
        PSScreenManager.ShowScreen<WSGameboardScreen>(new object[] {  _startGame  });
    }

    private void SetShields()
    {
        // Each array must hold at least as many entries as the count that indexes it. For counts
        // {3,1,2}: win 0–2, lose 0 and draw 0–1 are lit; grey draw 2 and grey lose 1–2 fill the
        // rest up to the index-0 count.
        for (int i = 0; i < Runtime.WordStrikeMedalCount[0] ; i++)  {
            winShields[i].SetActive(true);
        }
        for (int i = 0; i < Runtime.WordStrikeMedalCount[1] ; i++)  {
            loseShields[i].SetActive(true);
        }
        for (int i = 0; i < Runtime.WordStrikeMedalCount[2] ; i++)  {
            drawShields[i].SetActive(true);
        }
        for (int i = Runtime.WordStrikeMedalCount[2]; i < Runtime.WordStrikeMedalCount[0] ; i++)  {
            drawGreyShields[i].SetActive(true);
        }
        for (int i =  Runtime.WordStrikeMedalCount[1]; i < Runtime.WordStrikeMedalCount[0] ; i++)  {
            loseGreyShields[i].SetActive(true);
        }
    }
}
