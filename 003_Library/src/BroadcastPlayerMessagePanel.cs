using WELREREN;
using TMPro;
using UnityEngine;

/// <summary>
/// One selectable intro-message option. Index 0 is the free-text input field; the other indices
/// hold preset messages.
/// </summary>
public class BroadcastPlayerMessagePanel : MonoBehaviour
{
    public const int PANEL_STATE_SELECTED   = 1;
    public const int PANEL_STATE_DESELECTED = 0;

    /// <summary>
    /// integer variable that will indicate the current state of the panel.... 1 = selected, 0 = deselected, -1 = Not a valid Panel state
    /// </summary>
    [SerializeField] private int panelState = -1;
    /// <summary>
    /// will never change for a individual panel.... always same... panel that is last in hierarchy will have 0 variable, then will increase upto 3. 
    /// </summary>
    [SerializeField] private int panelIndex = -1;

    #region PROPERTIES
    public int PanelState { get { return panelState; } }
    public int PanelIndex { get { return panelIndex; } }
    #endregion

    #region PUBLIC GAMEOBJECT REFERENCES
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public TMP_Text       messageText    ;
    public GameObject     tickImage      ;
    public WELRERENImage      panelImage     ;
    public UnityEngine.UI.InputField inputfield     ;
    #endregion

    /// <summary>
    /// Function is used to init the panel.... sent panel index and panel state from outside.... in this function messagetext is also set from outside using the corresponding outside values.
    /// panelindex will never change but panel state will change... after the initialization we will also adding a local delegate to the button event of that panel.... 
    /// as we are instantiating it at start before adding the delegate externally.... this delegate can be removed later
    /// </summary>
    /// <param name="message"></param>
    /// <param name="panelState"></param>
    /// <param name="panelIndex"></param>
    public void InitPanel(bool isInputField, int panelIndex, int panelState, string message=null)
    {
        //set the message if input field is false....
        if (!isInputField)
        {
            // For the input field panel, messageText is left unchanged and the text is read from
            // inputfield when the panel is selected.
            messageText.text = message;
        }

        this.panelState = panelState;
        this.panelIndex = panelIndex;


        //Add an event listener to the panel that will call the broadcast panels check if panel validity before selection or deselection of the object
        AddCustomEventToThePanel();

        //After the initialization we will check the panel state.... based of the panel state we will switch to selected or deselected state
        if (panelState == PANEL_STATE_SELECTED)
        {
            SwitchToSelectView();
        }
        else
        {
            SwitchToDeselectView();
        }
    }

    /// <summary>
    /// a custom event is added to the button that calls the BroadcastSayAboutYourselfSection Panel checkAndSetPanelStates function... we will at the time of panel initialization
    /// remove all the events that are attached to the button and then we will add the function... (usual onClick.addListener doesn't remove the already attached listeners... so as we intend to 
    /// change the onclick event of the BroadcastPanels... we will need to remove the existing ones too... it removes the only set of functions that is initially added in the game from editor...)
    /// </summary>
    public void AddCustomEventToThePanel()
    {
        UnityEngine.UI.Button button = gameObject.GetComponent<UnityEngine.UI.Button>();
        // Removes only listeners added at runtime; listeners set in the inspector stay attached.
        // Repeated InitPanel calls still do not stack the click handler.
        button.onClick.RemoveAllListeners();

        button.onClick.AddListener(OnPointerClickDelegate);
    }

    /// <summary>
    /// This function is called by the button on clicking on it... we will call the function by BroadcastSayAboutYourSelfSection instance.... we will send the panel index to it
    /// we will be using this function a way that will send the event to broadcast sayAboutYourselfSection... The panel that will trigger this event will have the event linked to it externally
    /// </summary>
    private void OnPointerClickDelegate()
    {
        // Selection is decided centrally by the index, so each panel only reports its click and
        // never toggles itself.
        BroadcastSayAboutYourselfSection.instance.CheckAndSetPanelStates(panelIndex);
    }

    /// <summary>
    /// function will set switch the normal view of panel to selected view
    /// </summary>
    public void SwitchToSelectView()
    {
        string selectedMessage = string.Empty;
		// The input field panel keeps its look and skips the tap sound; it only supplies its typed
		// text.
		if(panelIndex != 0) 
		{
            panelImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._19);
            panelImage.OnThemedSetup();
            tickImage.SetActive(true);
            SoundController.data.playTap();

            selectedMessage = messageText.text;
            messageText.gameObject.GetComponent<WELRERENText>().textColor = WELRERENTextColors.AlwaysBlackMed;
            messageText.gameObject.GetComponent<WELRERENText>().OnThemedSetup();
        }
		else
		{            
            selectedMessage = inputfield.text;
            if(string.IsNullOrEmpty(selectedMessage))
			{
                // An empty input falls back to a random preset message, so the board never shows a
                // blank intro. The upper bound is Length - 1, which assumes an inclusive range.
                selectedMessage = BroadcastSayAboutYourselfSection.MESSAGE_LIST[PSUtil.getRandomIntInRange(0, BroadcastSayAboutYourselfSection.MESSAGE_LIST.Length - 1)];
			}
		}

        // Every selection pushes its text straight to the board popup, which therefore shows the
        // most recent selection.
        BroadcastGameboardPopup.instance.SetUserInfoText(selectedMessage);
    }

    /// <summary>
    /// function will set switch the selected view to normal view of the panel
    /// </summary>
    public void SwitchToDeselectView()
    {
        if(panelIndex != 0)
        {
            panelImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._19);
            panelImage.OnThemedSetup();
            tickImage.SetActive(false);
            messageText.gameObject.GetComponent<WELRERENText>().textColor = WELRERENTextColors.BlackMed;
            messageText.gameObject.GetComponent<WELRERENText>().OnThemedSetup();
        }
    }
}
