/*
 * Recolours a button's first child Image and optional second child text to show press feedback on
 * pointer down, up and exit. The colours depend on the GameObject's name: the chat and edit
 * buttons, names in the bottom-panel centre list, and names in the bottom-panel list each have
 * their own rules, and these also check the FTUE game flag and an enabled or disabled state. That
 * state is changed only through SetButtonStateEnable and SetButtonStateDisable and starts as
 * ENABLED, the enum's default value. Pointer down shows the pressed colours only while enabled,
 * but up and exit always apply the normal colours.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonState : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerExitHandler, IPointerUpHandler
{
    private const string BUTTON_NAME_CHAT = "ChatButton";

    private const string BUTTON_NAME_EDIT = "EditButton";

    private Image buttonImage;

    private TMP_Text buttonText;

    private string buttonName;

    private ButtonState.BUTTONSTATE buttonState;

    private void OnEnable()
    {
        // Child 0 must exist and hold an Image; buttonText stays null when there is only one
        // child, so such buttons suit only the chat and edit branches, which touch the image
        // alone.
        buttonImage = base.transform.GetChild(0).GetComponent<Image>();
        if (base.transform.childCount > 1)
        {
            buttonText = base.transform.GetChild(1).GetComponent<TMP_Text>();
        }
        // The name is read once per enable, so a rename while the object is active is not seen
        // until it is enabled again.
        buttonName = base.transform.gameObject.name;
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (buttonState == ButtonState.BUTTONSTATE.ENABLED)
        {
            ApplyPressedState();
        }
    }

    public void OnPointerExit(PointerEventData data)
    {
        ApplyNormalState();
    }

    public void OnPointerUp(PointerEventData data)
    {
        ApplyNormalState();
    }

    public void ApplyPressedState()
    {
        // Exact name matches for chat and edit are checked first, and each returns after setting
        // only the image colour.
        if (buttonName.Equals(BUTTON_NAME_CHAT))
        {
            buttonImage.color = Constants.COLOR_CHAT_BUTTON_PRESSED_STATE;
            return;
        }
        if (buttonName.Equals(BUTTON_NAME_EDIT))
        {
            buttonImage.color = Constants.COLOR_GAMEBOARD_BUTTON_PRESSED_STATE;
            return;
        }

        Color green;
        Color colorGAMEBOARD_BUTTON_PRESSED_STATE;
        // While the FTUE game has started, centre bottom-panel buttons show green on both image
        // and text when pressed.
        if (FTUE.FtueGameStarted && Constants.BOTTOM_PANEL_CENTRE_BUTTON_NAMES.Contains(buttonName))
        {
            TMP_Text tmpText = this.buttonText;
            this.buttonImage.color = green = Color.green;
            tmpText.color = green;
            
            return;
        }
        TMP_Text tmpText1 = this.buttonText;
        Image image = this.buttonImage;
        // Every other name gets the gameboard pressed colour on both image and text.
        image.color = colorGAMEBOARD_BUTTON_PRESSED_STATE = (Color)Constants.COLOR_GAMEBOARD_BUTTON_PRESSED_STATE;
        tmpText1.color = colorGAMEBOARD_BUTTON_PRESSED_STATE;
    }

    public void ApplyNormalState()
    {
        Color colorBUTTON_DISABLED;
        Color green;
        Color colorBUTTON_ENABLED;
        // For centre buttons the disabled colour comes first, then FTUE green, then the normal
        // enabled colour.
        if (Constants.BOTTOM_PANEL_CENTRE_BUTTON_NAMES.Contains(buttonName))
        {
            if (buttonState == ButtonState.BUTTONSTATE.DISABLED)
            {
                TMP_Text tmpText = this.buttonText;
                this.buttonImage.color = colorBUTTON_DISABLED = (Color)Constants.COLOR_BUTTON_DISABLED;
                tmpText.color = colorBUTTON_DISABLED;
                return;
            }
            if (FTUE.FtueGameStarted)
            {
                Image image = this.buttonImage;
                this.buttonText.color = green = Color.green;
                image.color = green;
                return;
            }
            TMP_Text tmpText1 = this.buttonText;
            Image image1 = this.buttonImage;
            image1.color = colorBUTTON_ENABLED = (Color)Constants.COLOR_BUTTON_ENABLED;
            tmpText1.color = colorBUTTON_ENABLED;
            return;
        }
        if (Constants.BOTTOM_PANEL_BUTTON_NAMES.Contains(buttonName))
        {
            // An enabled bottom-panel button pairs the enabled image colour with the bottom-panel
            // normal text colour; a disabled one uses the disabled colour for both.
            if (buttonState == ButtonState.BUTTONSTATE.ENABLED)
            {
                this.buttonImage.color = (Color)Constants.COLOR_BUTTON_ENABLED;
                this.buttonText.color = (Color)Constants.COLOR_BOTTOM_PANEL_BUTTON_NORMAL_STATE;
                return;
            }
            Image colorBUTTONDISABLED = this.buttonImage;
            TMP_Text tMPText = this.buttonText;
            tMPText.color = (Color)Constants.COLOR_BUTTON_DISABLED;
            colorBUTTONDISABLED.color = (Color)Constants.COLOR_BUTTON_DISABLED;
            return;
        }
        if (buttonName.Equals(BUTTON_NAME_CHAT))
        {
            this.buttonImage.color = (Color)Constants.COLOR_LAST_WORD_PLAYED_TEXT;
            return;
        }
        if (buttonName.Equals(BUTTON_NAME_EDIT))
        {
            this.buttonImage.color = (Color)Constants.COLOR_BUTTON_ENABLED;
        }
    }

    /// <summary>
    /// Only the field changes here; colours pick up the new state on the next pointer event that
    /// applies the normal or pressed look.
    /// </summary>
    public void SetButtonStateEnable()
    {
        buttonState = BUTTONSTATE.ENABLED;
    }

    public void SetButtonStateDisable()
    {
        buttonState = BUTTONSTATE.DISABLED;
    }

    private enum BUTTONSTATE
    {
        ENABLED,
        DISABLED
    }
}
