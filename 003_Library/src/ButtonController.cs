/*
 * Switches a UI button between an enabled look and a disabled look by changing the atlas sprite,
 * the image and text colours, the interactable flag and the gradient palette. Writing ButtonState
 * stores the new state and starts a coroutine that applies the look after a short frame delay.
 * Awake saves the starting image colour, text colour and gradient reference so the enabled look
 * can restore them, and it applies the disabled look at once when disableAtStart is set. Themed
 * gradients get palette colours, and any other gradient is switched off or back on.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using Coffee.UIExtensions;
using TMPro;
using System.Collections.Generic;
using WELREREN;

public class ButtonController : MonoBehaviour
{
    /// <summary>
    /// Both states use the same sprite name, so the visible change comes from the colours and the
    /// gradient, not from the sprite.
    /// </summary>
    protected const string BUTTON_SPRITE_ENABLED = "OvalFull";
    protected const string BUTTON_SPRITE_DISABLED = "OvalFull";

    protected ButtonController.BUTTON_STATE buttonState;

    protected Color32 initButtonColor;
    protected Color32 initTextColor;
    protected readonly Color32 DISALED_COLOR = new Color32(208, 201, 214, 255);
    protected UIGradient initUIGradient;

    public bool isOrangeEnabledButton = false;

    [Space]
    [Header("BUTTON COMPONENT REFERENCES")]
    public Button button;
    public TMP_Text buttonText;
    public Image buttonImage;
    public UIGradient uIGradient;

    [Space]
    [Header("EXTRA BUTTON BEHAVIOUR")]
    public bool disableAtStart = false;
    /// <summary>
    /// When true, the disabled look is applied but the button still takes clicks.
    /// </summary>
    public bool interactableOnDisabled = false;
    public ButtonController.BUTTON_STATE ButtonState
    {
        get
        {
            return buttonState;
        }
        set
        {
            // The field is written before the coroutine starts, so the state check inside the
            // coroutine compares against this newest value.
            buttonState = value;
            UpdateButtonState(value);
        }
    }

    protected void Awake()
    {
        // buttonImage, buttonText and uIGradient are read here without null checks, so all three
        // must be assigned before Awake runs.
        initButtonColor = buttonImage.color;
        initTextColor = buttonText.color;
        initUIGradient = uIGradient;

        if (disableAtStart)
        {
            this.ButtonState = BUTTON_STATE.DISABLE;
        }
    }

    protected void UpdateButtonState(BUTTON_STATE state)
    {
        if (state == BUTTON_STATE.ENABLE)
        {
            // Enable waits one frame and disable two; each look is applied only if its state is still
            // the last one asked for.
            this.StartCoroutine(EnableButton());
        }
        else if (state == BUTTON_STATE.DISABLE)
        {
            this.StartCoroutine(DisableButton());
        }
    }

    protected IEnumerator EnableButton()
    {
        yield return new WaitForEndOfFrame();
        if (buttonState != BUTTON_STATE.ENABLE) yield break;
        buttonImage.sprite = WarsAssetLoader.mainAtlas.GetSprite(BUTTON_SPRITE_ENABLED);
        buttonImage.color = initButtonColor;
        buttonText.color = initTextColor;
        button.interactable = true;

        // Turns back on a plain gradient that DisableButton may have switched off.
        if (!uIGradient.enabled)
        {
            uIGradient.enabled = true;
        }

        // A themed gradient gets palette slots 2 and 1 of Gradients2 for the orange variant and
        // slots 5 and 6 of Gradients1 otherwise; OnThemedSetup then applies the chosen colours.
        if (uIGradient is WELRERENGradient welrerenGradient) 
        {
            if (isOrangeEnabledButton)
            {
                welrerenGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._2);
                welrerenGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._1);
            }
            else
            {
                welrerenGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._5);
                welrerenGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._6);
            }
            welrerenGradient.OnThemedSetup();
        }
        else
        {
            // A non-themed gradient is pointed back at the reference captured in Awake.
            uIGradient = initUIGradient;
        }
    }

    /// <summary>
    /// Virtual, so a subclass can give the disabled look its own form; a subclass override should
    /// keep the state check so that only the latest request takes effect.
    /// </summary>
    protected virtual IEnumerator DisableButton()
    {
        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();
        if (buttonState != BUTTON_STATE.DISABLE) yield break;

        buttonImage.sprite = WarsAssetLoader.mainAtlas.GetSprite(BUTTON_SPRITE_DISABLED);
        buttonImage.color = DISALED_COLOR;
        buttonText.color = Constants.COLOR_TEXT_WHITE;

        if (!interactableOnDisabled)
        {
            button.interactable = false;
        }

        // Themed gradients stay on with Gradients1 slots 11 and 12, while plain gradients are
        // switched off and only EnableButton turns them back on.
        if (uIGradient is WELRERENGradient welrerenGradient)
        {
            welrerenGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
            welrerenGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
            welrerenGradient.OnThemedSetup();
        }
        else
        {
            if (uIGradient.enabled)
            {
                uIGradient.enabled = false;
            }
        }
    }

    public enum BUTTON_STATE
    {
        ENABLE,
        DISABLE
    }
}
