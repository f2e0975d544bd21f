/*
 * Handles one selectable reason on the block panel. Each click toggles between a filled, gradient
 * selected look and an outlined deselected look. It also adjusts the shared
 * BlockPanel.selectedButtonCount and raises the panel's event, so the confirm button tracks
 * whether any reason is chosen. The reason value comes from the serialized enum in Start.
 */
using UnityEngine;
using WELREREN;

public class BlockOption : MonoBehaviour
{

    /// <summary>
    /// Enum order matches the int constants 0, 1 and 2, because BlockReason is the enum cast to
    /// int.
    /// </summary>
    public enum BLOCK_OPTIONS
    {
        HARASSMENT,
        INAPPROPRIATE_PICTURE,
        SPAM
    }

    public BLOCK_OPTIONS blockOptions;
    public const int HARASSMENT = 0;
    public const int INAPPROPRIATE_PICTURE = 1;
    public const int SPAM = 2;
    public const int STATE_DESELECTED = 0;
    public const int STATE_SELECETED = 1;

    private const string SELECTED_SPRITE_NAME = "OvalFull";
    private const string DESELECTED_SPRITE_NAME = "OvalOutlined";


    [SerializeField]
    private WELRERENImage buttonImage;
    [SerializeField]
    private WELRERENText buttonText;
    /// <summary>
    /// Serialized, but Awake always resets it to deselected, so every option starts unselected.
    /// </summary>
    [SerializeField]
    private int currentState;
    private int blockReason;
    private string spriteName;
    private Color32 spriteColor;
    private Color32 textColor;


    public int CurrentState
    {
        get
        {
            return currentState;
        }
    }
    public int BlockReason
    {
        get
        {
            return blockReason;
        }
    }


    void Awake()
    {
        currentState = STATE_DESELECTED;

    }

    private void Start()
    {
        // Set in Start, so BlockReason reads 0 until Start has run.
        blockReason = (int)blockOptions;

    }

    public void OptionClicked()
    {
        if (currentState == STATE_DESELECTED)
        {
            currentState = STATE_SELECETED;
            spriteName = SELECTED_SPRITE_NAME;

            // Selected look: full oval sprite, gradient fill and white text.
            buttonImage.sprite = WarsAssetLoader.mainAtlas.GetSprite(spriteName);

            WELRERENGradient gradient = buttonImage.GetComponent<WELRERENGradient>();
            gradient.enabled = true;

            gradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._7);
            gradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._8);

            buttonText.textColor = WELRERENTextColors.AlwaysWhiteMax;
            buttonImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._8);
            // The button's first child must carry the WELRERENImage used as the outline mask.
            WELRERENImage maskImage = buttonImage.gameObject.transform.GetChild(0).GetComponent<WELRERENImage>();
            maskImage.enabled = false;

            buttonText.OnThemedSetup();
            gradient.OnThemedSetup();
            buttonImage.OnThemedSetup();
            maskImage.OnThemedSetup();

            // A static count shared by all options. BlockPanel recounts it from the options'
            // states on hide, so it stays equal to the number of options selected.
            BlockPanel.selectedButtonCount++;

        }
        else
        {
            // Deselected look: gradient off, the mask child re-enabled with the outlined sprite,
            // and the button fill at zero alpha, so only the outline shows.
            WELRERENGradient gradient = buttonImage.GetComponent<WELRERENGradient>();
            gradient.enabled = false;

            currentState = STATE_DESELECTED;
            spriteName = DESELECTED_SPRITE_NAME;
            WELRERENImage maskImage = buttonImage.gameObject.transform.GetChild(0).GetComponent<WELRERENImage>();
            maskImage.enabled = true;
            maskImage.sprite = WarsAssetLoader.mainAtlas.GetSprite(spriteName);
            maskImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._23);

            buttonText.textColor = WELRERENTextColors.BlackMed;

            buttonImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._8);
            buttonImage.themedColor.overrideAlphaValue = true;
            buttonImage.themedColor.alphaPercent = 0;


            buttonImage.OnThemedSetup();
            maskImage.OnThemedSetup();
            buttonText.OnThemedSetup();

            BlockPanel.selectedButtonCount--;
        }

        // Raised after the count changes, so the panel reads the new count.
        ChangeConfirmButtonState();
    }

    private void ChangeConfirmButtonState()
    {
        BlockPanel.RaiseChangeConfirmButtonEvent();
    }
}
