/*
 * Shows and hides the panel for a bot's turn. Awake stores the instance and bot info, which
 * OnEnable needs to pick the panel by opponent name and set the bot portrait. Show opens the
 * panel, PostShow pauses play and posts a thinking message, and OnFinish unpauses, clears the
 * bot-move flag and hides.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BotAnim : MonoBehaviour
{
    public static BotAnim instance;

    public GameObject textBubble;

    private GameObject screen;

    public Image playerImage;

    private Dictionary<string, string> botInfo;

    private void OnEnable()
    {
        if (GameController.currentGame.GetOpponentName() == "Worden")
        {
            screen = GameController.data.wordenAnimationPanel;
        }
        else
        {
            screen = GameController.data.botAnimationPanel;
        }

        // Drops the "botProfiles/" prefix from the stored picture path and looks up the remaining
        // name in the bot atlas.
        string sprite = botInfo["pic"].Replace("botProfiles/", "");
        playerImage.sprite = WarsAssetLoader.botAtlas.GetSprite(sprite);
    }

    private void Awake()
    {
        instance = this;
        botInfo = Constants.GET_BOT_INFO(-1);
    }

    public void Show()
    {
        screen.SetActive(true);
    }

    public void PostShow()
    {
        GameController.data.paused = true;
        GameBoardTopHUD.RaiseOnLastPlayedWordChanged("Bot is thinking...", true);
    }

    public void OnFinish()
    {
        GameController.data.paused = false;
        GameController.data.BotMoveInProgress = false;
        // Hide then deactivates this component's own object instead of the panel chosen in
        // OnEnable.
        screen = gameObject;
        Hide();
    }

    public void Hide()
    {
        if (textBubble.activeSelf)
        {
            textBubble.SetActive(false);
        }

        screen.SetActive(false);
        GameController.wordAnimInProgress = true;
        GameController.data.CancelLetters(false);
    }

    private void OnDisable()
    {
        playerImage.sprite = null;
        // If this is disabled while the panel is still showing, the finish path runs so the pause
        // and bot-move flags are reset.
        if (screen.activeSelf)
        {
            OnFinish();
        }
    }
}
