/*
 * Builds and refreshes the horizontal carousel of broadcast cards. Init rebuilds only when
 * BroadcastDataManager's dirty bit is set. It fetches the game list, inserts a null share slot at
 * a random position and appends a bot entry. It then reuses or instantiates one card per entry and
 * hides any leftover cards. Cards read the list and the share and bot indices back through the
 * static instance, so both indices are set before any card's Init runs. A delayed check can also
 * cancel a pending broadcast join and show an error.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BroadcastCarouselPanel : MonoBehaviour
{
    /// <summary>
    /// Key whose absence marks the first refresh on this device: Init then requests a forcefully
    /// generated list once and writes the key, so later refreshes skip that request.
    /// </summary>
    private const string PLAYERPREF_KEY_FORCE_GENERATED_BROADCAST_LIST = "FORCEFULLY_GENERATED_BROADCAST_LIST";

    /// <summary>
    /// Assigned in Awake; cards read BroadcastGames, whatsAppShareIndex and
    /// SMART_BOT_BROADCAST_INDEX through it.
    /// </summary>
    public static BroadcastCarouselPanel instance;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public ScrollRect broadcastCarouselScrollPanel;
    public RectTransform content;
    private GameObject broadcastCarouselUserPrefab;
    public GameObject broadcastCardAddon;

    [Space]
    [Header("PUBLIC DATA")]
    public int whatsAppShareIndex;

    /// <summary>
    /// The card at this index shows the user's own broadcast.
    /// </summary>
    public const int SELF_BROADCAST_INDEX = 0;
    /// <summary>
    /// Reassigned on every rebuild to the last list position, where the bot entry is appended.
    /// </summary>
    public static int SMART_BOT_BROADCAST_INDEX = 0;

    private List<GameObject> carouselObjects;
    public List<BroadcastGameInfo> BroadcastGames
    {
        get
        {
            return broadcastGames;
        }
    }
    private List<BroadcastGameInfo> broadcastGames;


    private BroadcastGameInfo emptyGame;

    public GameObject BroadcastCarouselUserPrefab
    {
        get
        {
            //dynamically loading broadcastCarouselUserPrefab if its assets are stored in other asset bundle
            if (!broadcastCarouselUserPrefab)
                broadcastCarouselUserPrefab = (GameObject) WarsAssetLoader.LoadAsset(broadcastCarouselUserPrefab,
                    AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "BroadcastCarouselItem", "broadcast");
            //End loading of asset bundle
            return broadcastCarouselUserPrefab;
        }
    }

    private void Awake()
    {
        instance = this;
        carouselObjects = new List<GameObject>();
        broadcastGames = new List<BroadcastGameInfo>();
    }

    public void Init()
    {
        // An expired created broadcast is cleared only when a new one may be created; clearing
        // also sets the dirty bit so the list is rebuilt below.
        if (BroadcastDataManager.CreatedBroadcast != null && BroadcastDataManager.CheckIfBroadcastExpired() &&
            BroadcastDataManager.CanCreateNewBroadcast())
        {
            BroadcastDataManager.CreatedBroadcast = null;
            BroadcastDataManager.dirtyBit = true;
        }

        // Without the dirty bit the existing cards and list are kept as they are.
        if (!BroadcastDataManager.dirtyBit)
            return;

        // Scrolls the carousel back to its start before the cards are rebuilt.
        content.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        broadcastGames = BroadcastDataManager.GenerateBroadcastGamesList();
        int count = broadcastGames.Count;

        bool forceGenerated = false;

        if (!PlayerPrefs.HasKey(PLAYERPREF_KEY_FORCE_GENERATED_BROADCAST_LIST))
        {
            forceGenerated = true;
            PlayerPrefs.SetInt(PLAYERPREF_KEY_FORCE_GENERATED_BROADCAST_LIST, 0);
            PlayerPrefs.Save();
        }

        if (forceGenerated)
            broadcastGames = BroadcastDataManager.GenerateBroadcastGamesList(forceGenerated);

        // The share tile is a null entry, so readers of BroadcastGames must skip this index; e.g.
        // with 10 games and an index of 7 the list becomes 11 entries with null at 7.
        whatsAppShareIndex = PSUtil.getRandomIntInRange(6, broadcastGames.Count);
        broadcastGames.Insert(whatsAppShareIndex, null);

        //Code for adding smart bot limited time event list item - START
        SMART_BOT_BROADCAST_INDEX = broadcastGames.Count;
        // The bot index is the count before Add, so the bot is always last: 11 entries put the bot
        // at 11, giving 12.
        broadcastGames.Add(BroadcastDataManager.CreateBotBroadcastGameInfo());
        //Code for adding smart bot limited time event list item - END

        count = broadcastGames.Count;

        for (int i = 0; i < count; i++)
        {
            GameObject userObject = null;
            // Cards beyond what earlier refreshes created are instantiated; surplus cards from a
            // longer earlier list are hidden after this loop.
            if (i < carouselObjects.Count)
                userObject = carouselObjects[i];
            if (userObject == null)
            {
                userObject = Instantiate(BroadcastCarouselUserPrefab, content);
                carouselObjects.Add(userObject);
            }

            // Moving each card to the end in loop order makes the hierarchy order match list
            // order, even for reused cards.
            userObject.transform.SetAsLastSibling();
            userObject.GetComponent<BroadcastCarouselUser>().Init(i);
            userObject.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            userObject.SetActive(true);
        }

        // Cards left over from a longer earlier list are hidden, not destroyed, so later refreshes
        // can reuse them.
        for (int j = count; j < carouselObjects.Count; j++)
        {
            if (carouselObjects[j] != null)
                carouselObjects[j].SetActive(false);
        }
    }

    public void CheckAndDismissFtue()
    {
        BroadcastController.instance.HideBroadcastFtue();
    }

    public void InvokeCheckForBroadcastJoinResponse(float delay = 5f)
    {
        // Invoke looks the method up by its name string, so renaming CheckForBroadcastJoinResponse
        // stops this call from reaching it.
        Invoke("CheckForBroadcastJoinResponse", delay);
    }

    public void CheckForBroadcastJoinResponse()
    {
        // A join still pending after the delay counts as failed: the loading screen is hidden, the
        // flag and success callback are cleared, and an error is shown. If the flag is already
        // false, nothing happens.
        if (BroadcastDataManager.waitingForBroadcastJoinSuccess)
        {
            if (UIController.instance != null)
            {
                UIController.instance.loadingIconScreen.SetActive(false);
            }
            BroadcastDataManager.waitingForBroadcastJoinSuccess = false;
            BroadcastController.onSuccessfullBroadcastGameFetchComplete = null;
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
        }
    }
}
