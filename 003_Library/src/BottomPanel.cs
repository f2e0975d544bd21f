/*
 * Drives a bottom bar of four buttons (games, create, friends, profile), each with a label and a
 * pair of enabled and disabled images. Each setter switches one button's clicking on or off and
 * shows exactly one image of its pair, and InitializeBottomPanel turns all four on. Every
 * referenced field must be assigned before any setter runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class BottomPanel : MonoBehaviour
{
    public Button gamesButton;
    public Button friendsButton;
    public Button profileButton;
    public Button createButton;
    
    public TMP_Text gamesButtonText;
    public TMP_Text friendsButtonText;
    public TMP_Text profileButtonText;
    public TMP_Text createButtonText;

    /// <summary>
    /// Each enabled image pairs with the disabled image of the same button below; a setter always
    /// activates one of the pair and deactivates the other.
    /// </summary>
    public Image gamesButtonEnabled;
    public Image friendsButtonEnabled;
    public Image profileButtonEnabled;
    public Image createButtonEnabled;
    
    public Image gamesButtonDisabled;
    public Image friendsButtonDisabled;
    public Image profileButtonDisabled;
    public Image createButtonDisabled;

    public void InitializeBottomPanel()
    {
        SetGamesButtonState(true);
        SetCreateGameButtonState(true);
        SetFriendsButtonState(true);
        SetProfileButtonState(true);
    }

    public void SetCreateGameButtonState(bool value)
    {
        // Turning off the Button component stops it from handling clicks while its GameObject
        // stays visible.
        createButton.enabled = value;
        
        // Passing true hides the disabled image and shows the enabled one; false does the reverse.
        createButtonDisabled.gameObject.SetActive(!value);
        createButtonEnabled.gameObject.SetActive(value);
        createButtonText.color = !value ? Constants.COLOR_TEXT_WHITE : Constants.COLOR_TEXT_WHITE;
    }

    public void SetFriendsButtonState(bool value)
    {
        friendsButton.enabled = value;

        friendsButtonDisabled.gameObject.SetActive(!value);
        friendsButtonEnabled.gameObject.SetActive(value);
        friendsButtonText.color = !value ? Constants.COLOR_TEXT_WHITE : Constants.COLOR_TEXT_WHITE;
    }

    public void SetProfileButtonState(bool value)
    {
        profileButton.enabled = value;

        profileButtonDisabled.gameObject.SetActive(!value);
        profileButtonEnabled.gameObject.SetActive(value);
        profileButtonText.color = !value ? Constants.COLOR_TEXT_WHITE : Constants.COLOR_TEXT_WHITE;
    }

    public void SetGamesButtonState(bool value)
    {
        gamesButton.enabled = value;

        gamesButtonDisabled.gameObject.SetActive(!value);
        gamesButtonEnabled.gameObject.SetActive(value);
        gamesButtonText.color = !value ? Constants.COLOR_TEXT_WHITE : Constants.COLOR_TEXT_WHITE;
    }
}
