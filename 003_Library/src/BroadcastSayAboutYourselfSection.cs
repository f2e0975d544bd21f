/*
 * Builds the list of messages a player can pick for their broadcast: an input-field panel for a
 * custom message, then ten preset messages taken in order from a random point in MESSAGE_LIST.
 * Every panel goes into msgPanelsList in display order, with the input field at position 0.
 * CheckAndSetPanelStates uses those positions to switch the chosen panel to its selected view and
 * every other one to deselected. Awake must run before Init, since it creates the list that Init
 * fills.
 */
using System.Collections.Generic;
using UnityEngine;

public class BroadcastSayAboutYourselfSection : MonoBehaviour
{
    private const int MAX_NO_OF_MESSAGES_TO_SHOW = 10;
    
    public static readonly string[] MESSAGE_LIST = new string[]
        {
             "Let's upgrade our vocabulary, shall we?",
             "Keep calm and word on."  ,
             "It's match time!",
             "Time for some word wizardry!",
             "Who's up for the ultimate war of the words?",
             "Help me earn my Weekly Badge!",
             "Let's battle our way to the last tile!",
             "Quixotic? Anyone?",
             "Let the games begin!",
             "May the board be with you!",
             "Who else is on a roll today?",
             "My winning rate should say it all!",
             "I need a little ego boost today.",
             "Learning on the go? Let's help each other.",
             "Wanna know the 1782 scoring word? Play!",
             "I came, I played, I won. Just stating facts.",
             "Yoda one I've been waiting for. Shall we?",
             "Not a sore loser but if you win, we rematch.",
             "Are we tolkien words?",
             "You should siriusly slyrethin to my board.",
             "Looking for some wordly wisdom.",
             "Waiting for the otter word to drop.",
             "Will the real McWordy please stand up?",
             "Feline very pawsitive.",
             "We can make the word happen!",
             "What are your wordsworth?",
             "Together we can tile on.",
             "Let's get down and wordy!",
             "Why quiz when we can word!",
             "Word nerds are the best. Join, if you agree."
        };
        
    public static BroadcastSayAboutYourselfSection instance;


    [Space, Header("PREFAB REFERENCES")]
    public GameObject broadcastPlayerMesagePanelPrefab;



    [Space, Header("PUBLIC GAMEOBJECT REFERENCES")]
    public Transform messagesContentTransform;
    public GameObject inputfieldMessagePanel;


    /// <summary>
    /// Input-field panel at index 0, then the preset panels at 1 to 10, so a panel's index here
    /// equals the priority it was given.
    /// </summary>
    List<GameObject> msgPanelsList;

    private void Awake()
    {
        instance = this;
        msgPanelsList = new List<GameObject>();
    }



    public void Init()
    {
        InitInputFieldPanel();
        CreateAndShowMessagePanelList();
    }



    void InitInputFieldPanel()
    {
        inputfieldMessagePanel.GetComponent<BroadcastPlayerMessagePanel>().InitPanel(true, 0, 0, string.Empty);

        msgPanelsList.Add(inputfieldMessagePanel);
    }




    void CreateAndShowMessagePanelList()
    {
        GameObject message_panel = null;

        // Random start offset into the 30 messages; the ten picks then run consecutively, wrapping
        // once past the end. For example, a start of 25 shows messages 25 to 29 and then 0 to 4.
        int messageIndex = PSUtil.getRandomIntInRange(0, MESSAGE_LIST.Length);

        int selectedState = -1;

        int priority = 1;

        for (int i = 0; i < MAX_NO_OF_MESSAGES_TO_SHOW; i++)
        {
            message_panel = Instantiate(broadcastPlayerMesagePanelPrefab, messagesContentTransform);

            // Wraps to the start when the index reaches the array length; one wrap is enough
            // because ten is fewer than the 30 messages.
            if(messageIndex == MESSAGE_LIST.Length )
            {
                messageIndex = 0;
            }

            // Only the first preset starts selected; the input-field panel was initialised with
            // state 0.
            if (i == 0)
            {
                selectedState = 1;
            }
            else
            {
                selectedState = 0;
            }

            message_panel.GetComponent<BroadcastPlayerMessagePanel>().InitPanel(false, priority, selectedState, MESSAGE_LIST[messageIndex]);


            msgPanelsList.Add(message_panel);

            priority++;

            messageIndex++;
        }
    }



    /// <summary>
    /// selectedIndex uses msgPanelsList positions, so 0 selects the input field and 1 to 10 select
    /// the presets; an index outside that range leaves every panel deselected.
    /// </summary>
    public void CheckAndSetPanelStates(int selectedIndex)
    {
		var msgPanelsCount = msgPanelsList.Count;
		
        GameObject msgPanel;
        
		for (int i = 0; i < msgPanelsCount; i++)
        {
            msgPanel = msgPanelsList[i];

            if (i == selectedIndex)
            {
                msgPanel.GetComponent<BroadcastPlayerMessagePanel>().SwitchToSelectView();
            }
            else
            {
                msgPanel.GetComponent<BroadcastPlayerMessagePanel>().SwitchToDeselectView();
            }
        }
    }
}
