/*
 * Shows a prompt telling the player they can start a new game while the current opponent plays
 * back, with the opponent's first name filled in.
 */
using UnityEngine;
using System;
using TMPro;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using System.Text;

public class NewGamePrompt : MonoBehaviour
{
    public static NewGamePrompt instance;

    //Public Gameobject Referneces
    [Space][Header("PUBLIC GAMOBJECT REFERENECS")]
    public TMP_Text promptText;

    private StringBuilder promptString;

    void Awake() {
        // Each Awake overwrites this, so the last awakened prompt is the one reachable.
        instance = this;
    }

    public void init() {    
        promptString = new StringBuilder("Start a NEW GAME while %OPPONENT% plays back!");

        // Swaps the placeholder for the opponent's first name.
        promptString.Replace("%OPPONENT%", Util.getFirstName(GameController.currentGame.GetOpponentName(), true));

        promptText.text = promptString.ToString();
    }

    public void HidePromptPanel() {
        gameObject.SetActive(false);

        // Destroys the prompt, so it cannot be shown again.
        Destroy(gameObject);
    }
}
