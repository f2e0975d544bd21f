/*
 * Receives, classifies and stores incoming Firebase Dynamic Links, and builds long and short links
 * for sharing. Start loads previously stored links and asks Firebase to check its dependencies.
 * Because that check completes in a task continuation, it only clears a flag, and Update on the
 * main thread then schedules InitializeFirebase half a second later, which subscribes
 * OnDynamicLink and requests a constant link if none is stored yet. Incoming links pass through
 * linkReceivedFunc, which validates and classifies them, sets UIController flags, and either
 * starts the game at once or sets LinkReceived for later handling. Short links that should be kept
 * are queued by the task continuation and written to PlayerPrefs one per frame by Update.
 */
using System;
using System.Collections.Generic;
using Firebase;
using Firebase.Analytics;
using Firebase.DynamicLinks;
using UnityEngine;

/// <summary>
/// Awake overwrites the static instance, so the most recently awakened component is the one
/// reachable through it; received and generated URLs and the init state are static and shared by
/// every instance.
/// </summary>
public class FirebaseDynamicLink : MonoBehaviour
{
    public delegate void voidFunction();
    /// <summary>
    /// Raised by linkReceivedFunc after each link that passes validation, whether the game started
    /// at once or the link was deferred; invalid links do not raise it.
    /// </summary>
    public static event voidFunction linkCallback;
    public List<string> DynamicLinksList
    {
        get
        {
            return this.dynamicLinksList;
        }
        set
        {
            this.dynamicLinksList = value;
        }
    }
    /// <summary>
    /// Set to true when a link arrives before the UI can handle it, so later code can pick it up;
    /// each assignment is logged, and this class never sets it back to false.
    /// </summary>
    public static bool LinkReceived
    {
        get
        {
            return FirebaseDynamicLink.linkReceived;
        }
        set
        {
            Debug.Log("link received = " + value.ToString());
            FirebaseDynamicLink.linkReceived = value;
        }
    }
    /// <summary>
    /// Marks the list dirty so the next Save writes it; Save returns early unless this ran since
    /// the last write.
    /// </summary>
    public void appendLink(string link)
    {
        this.dynamicLinksList.Add(link);
        this.dirtyBit = true;
    }
    private void Awake()
    {
        // Awake runs before Start, so the queue exists before any short-link continuation can
        // enqueue into it.
        FirebaseDynamicLink.instance = this;
        this.generatedDLs = new Queue<KeyValuePair<string,string>>();
    }
    private void Start()
    {
        // Starting from an empty list keeps it non-null when neither stored file has data, since
        // HandleOldDynamicLinks reads Count.
        this.dynamicLinksList = new List<string>();
        this.Load();
        this.CheckAndFixFirebaseDependencies();
    }
    private void CheckAndFixFirebaseDependencies()
    {
        Debug.LogError("calling check and fix dependencies");
        FirebaseCrashlyticsManager.Log("Firebase init start");
        BugsnagBreadcrumbs.TryLeaveBreadcrumb("Firebase init start");
        // The continuation may run off Unity's main thread, so it only records the status and
        // flips a flag, leaving Unity and Firebase setup calls to Update.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(delegate (global::System.Threading.Tasks.Task < DependencyStatus > task)
        {
            this.dependencyStatus = task.Result;
            if (this.dependencyStatus == DependencyStatus.Available)
            {
                this.ExecuteUpdateTask();
            }
            else
            {
                Debug.LogError(string.Format("Could not resolve all Firebase dependencies: {0}", this.dependencyStatus));
            }
        });
    }
    private void ExecuteUpdateTask()
    {
        // The flag starts true, so Update does nothing until dependencies are available; clearing
        // it lets the next Update schedule initialization exactly once.
        this.firebaseInitUpdateExecuted = false;
    }
    private void Update()
    {
        if (!this.firebaseInitUpdateExecuted)
        {
            this.firebaseInitUpdateExecuted = true;
            // Invoke calls the method by name after 0.5 seconds, on the main thread.
            base.Invoke("InitializeFirebase", 0.5f);
        }
        if (this.dlGenerated)
        {
            // Each Update dequeues at most one saved link. PlayerPrefs is written only here on the
            // main thread, never inside the short-link continuation that fills the queue.
            // An empty queue (a link type that saves nothing still sets dlGenerated) reads as the
            // default pair, with null key and value, which is taken as an empty slot and ends the
            // draining instead of being written.
            this.generatedDLs.TryDequeue(out KeyValuePair<string, string> kvp);
            if (!kvp.Equals(default(KeyValuePair<string, string>)))
            {
                PlayerPrefs.SetString(kvp.Key, kvp.Value);
                PlayerPrefs.Save();
            }
            else
                this.dlGenerated = false;
            // The flag is cleared once the queue is empty.
            if (this.generatedDLs.Count == 0)
                this.dlGenerated = false;
        }
    }
    /// <summary>
    /// The "[*]"-separated text file is preferred; the older serialized-object file is read only
    /// when the text file is missing or empty, and if both are absent the list stays empty.
    /// </summary>
    private void Load()
    {
        string data = Util.LoadTextFromFile("dynamicLinkV2.dat", true);
        if (!string.IsNullOrEmpty(data))
        {
            this.dynamicLinksList = PSUtil.ConvertStringToStringList(data, "[*]");
            return;
        }
        object loadedObject = Util.LoadFromFile("dynamicLink.dat");
        if (loadedObject != null)
        {
            this.dynamicLinksList = (List<string>)loadedObject;
        }
    }
    private void InitializeFirebase()
    {
        // This flag gates short-link creation and whether OnDestroy unsubscribes the handler.
        FirebaseDynamicLink.firebaseInitialized = true;
        FirebaseCrashlyticsManager.Log("Firebase init success");
        DynamicLinks.DynamicLinkReceived += this.OnDynamicLink;
        if (FirebaseDB.initializationNeeded)
        {
            FirebaseDB.initializationNeeded = false;
            FirebaseDB.InitializeDBRefs();
        }
        if (Util.shouldInitializeNotifications)
        {
            Util.InitializeNotification();
        }
        Library.FirebaseEvents.FireEventsPostInitialization();
        FirebaseCrashlyticsManager.SetUserId();
        // The stored value is written by Update from the queue; on a launch where it is still
        // empty, a type 1 link is requested with saving on, so later launches skip the request.
        string linkDataFromStore = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");
        if (string.IsNullOrEmpty(linkDataFromStore))
            this.CreateAndDisplayUnguessableShortLinkAsync(User.EncodeDataForDeepLink(1), true, true, 1);
        FirebaseAuthManager.Init();
        UserWrapper.FetchFirebaseAppInstanceId();
        BugsnagBreadcrumbs.TryLeaveBreadcrumb("Firebase init success");
    }
    private void OnDestroy()
    {
        if (FirebaseDynamicLink.firebaseInitialized)
        {
            DynamicLinks.DynamicLinkReceived -= this.OnDynamicLink;
        }
    }
    /// <summary>
    /// Takes the text between the first and second '=' and splits it on ':'. A first token of gna,
    /// gfna, gcna or gbna gives 2, 3, 4 or 8; otherwise, with at least four tokens, the fourth
    /// decides 5, 6, 7 or 9, and anything else gives 1. Example:
    /// "...?data=123:Name:abc:7&amp;tracker=t" gives "123:Name:abc:7&amp;tracker", whose fourth
    /// token cut at '&amp;' is "7", so type 7. The link must contain '=', or the [1] index throws.
    /// </summary>
    public static int getLinkType(string link)
    {
        int type = 1;
        string query = link.Split('=')[1];
        string[] tokens = query.Split(':');
        if (tokens[0].Equals("gna"))
        {
            type = 2;
        }
        else if (tokens[0].Equals("gfna"))
        {
            type = 3;
        }
        else if (tokens[0].Equals("gcna"))
        {
            type = 4;
        }
        else if (tokens[0].Equals("gbna"))
        {
            type = 8;
        }
        else if (tokens.Length >= 4)
        {
            string linkType = string.Empty;
            if (tokens[3].Contains("&tracker"))
            {
                string[] token2 = tokens[3].Split('&');
                linkType = token2[0];
            }
            else
            {
                linkType = tokens[3];
            }
            if (linkType.Equals((5).ToString()))
            {
                type = 5;
            }
            else if (linkType.Equals((6).ToString()))
            {
                type = 6;
            }
            else if (linkType.Equals((7).ToString()))
            {
                type = 7;
            }
            else if (linkType.Equals((9).ToString()))
            {
                type = 9;
            }
        }
        return type;
    }
    private bool CheckIfLinkValid(string link)
    {
        // Valid means at least three ':'-separated tokens after the first '='; "=a:b" fails and
        // "=a:b:c" passes.
        string query = link.Split('=')[1];
        string[] tokens = query.Split(':');
        if (tokens.Length >= 3)
        {
            return true;
        }
        return false;
    }
    private void linkReceivedFunc(string receivedUrlTemp)
    {
        Debug.Log("Received Dynamic Link is: " + receivedUrlTemp);
        if (!this.CheckIfLinkValid(receivedUrlTemp))
        {
            Debug.LogWarning("Invalid link " + receivedUrlTemp);
            return;
        }
        // Stored statically before classification because GetInviterRefId reads receivedUrl rather
        // than taking the link as a parameter.
        FirebaseDynamicLink.receivedUrl = receivedUrlTemp;
        int dynamicType = FirebaseDynamicLink.getLinkType(receivedUrlTemp);
        string medium = "";
        // Types 2, 3, 4 and 8 mark an invite install; 5, 6 and 7 and every other value, including
        // 1 and 9, mark a default install, with the last group tracked as "challenge".
        if (dynamicType == 2)
        {
            UIController.isDLinkInviteInstall = true;
            medium = "messenger";
        }
        else if (dynamicType == 3)
        {
            UIController.isDLinkInviteInstall = true;
            medium = "home_invite";
        }
        else if (dynamicType == 4)
        {
            UIController.isDLinkInviteInstall = true;
            medium = "contact_invite";
        }
        else if (dynamicType == 5)
        {
            UIController.isDefaultDLinkInstall = true;
            medium = "refid_share";
        }
        else if (dynamicType == 6)
        {
            UIController.isDefaultDLinkInstall = true;
            medium = "dictionary";
        }
        else if (dynamicType == 7)
        {
            UIController.isDefaultDLinkInstall = true;
            medium = "bingo";
        }
        else if(dynamicType == 8)
        {
            UIController.isDLinkInviteInstall = true;
            medium = "broadcast";
        }
        else
        {
            UIController.isDefaultDLinkInstall = true;
            medium = "challenge";
        }
        // The link is handled at once only when the app is visible, the UI and dictionary are
        // loaded and FIRST_LAUNCH exists; otherwise it is deferred through LinkReceived.
        if (UIController.appVisible && UIController.instance != null && UIController.instance.AppLoaded && UIController.instance.dictionaryLoaded && PlayerPrefs.HasKey("FIRST_LAUNCH"))
        {
            UIController.instance.ParseDataAndStartDynamicLinkGame(receivedUrlTemp, true);
        }
        else
        {
            FirebaseDynamicLink.LinkReceived = true;
        }
        if (FirebaseDynamicLink.linkCallback != null)
        {
            FirebaseDynamicLink.linkCallback();
        }
        Debug.Log("BOOL VALUE: " + FirebaseDynamicLink.LinkReceived.ToString());
        // Only links arriving before FIRST_LAUNCH is stored are counted as deep-link installs.
        if (!PlayerPrefs.HasKey("FIRST_LAUNCH"))
            Track.TrackCounter("install", "deep_link", medium, "", "", "", this.GetInviterRefId(dynamicType), "", "");
    }
    /// <summary>
    /// For types 1, 5, 6 and 7, returns the third ':' token cut at '&amp;'; "=123:Name:abc&amp;x"
    /// gives "abc". For types 2, 3, 4 and 8, returns the gameid prefix before '_'. Any other type
    /// returns an empty string.
    /// </summary>
    private string GetInviterRefId(int type)
    {
        string refId = string.Empty;
        if(type == 1 || type == 5 || type == 6 || type == 7)
        {
            string[] path = receivedUrl.Split('=');
            path = path[1].Split(':');
            refId = path[2].Split('&')[0];
        }
        else if(type == 2 || type == 3 || type == 4 || type == 8)
        {
            Dictionary<string, string> data = MultiPlayerGame.DecodeDataForNewGameStart(receivedUrl);
            string[] tokens = data["gameid"].Split('_');
            refId = tokens[0];
        }
        return refId;
    }
    
    private void OnDynamicLink(object sender, EventArgs args)
    {
        Debug.Log("Link Received automatically");
        ReceivedDynamicLinkEventArgs evt = args as ReceivedDynamicLinkEventArgs;
        // OriginalString keeps the URL text as received rather than in normalized form, so the '='
        // and ':' parsing sees it unchanged.
        receivedUrl = evt.ReceivedDynamicLink.Url.OriginalString;
        Debug.Log("Link is:" + receivedUrl);
        this.linkReceivedFunc(receivedUrl);
    }
    /// <summary>
    /// Writes only when appendLink has changed the list since the last save, then clears the flag.
    /// </summary>
    public void Save()
    {
        if (!this.dirtyBit)
        {
            return;
        }
        Util.WriteTextToFile("dynamicLinkV2.dat", PSUtil.ConvertStringListToString(this.dynamicLinksList,"[*]"));
        this.dirtyBit = false;
    }
    
    /// <summary>
    /// Substitutes data and a type-specific tracker into the URL template. Types with no case of
    /// their own (7, 8, 9) get the same tracker as the default. data is inserted unescaped, so the
    /// result must still parse as a Uri.
    /// </summary>
    private DynamicLinkComponents CreateDynamicLinkComponents(string data = "",int type = LINK_TYPE_DEFAULT)
    {
        string link = "https://www.game.example/ww_dynamic.html?data=%DATA%&tracker=%TRACKER%";
        string trackerString = "";
        switch (type)
        {
            case 0:
                trackerString = "qi68km";
                break;

            case LINK_TYPE_NON_APP_INVITE:
                trackerString = "73jjppd";
                break;

            case LINK_TYPE_DEFAULT:
                trackerString = "b4ej9k9";
                break;

            case LINK_TYPE_FRIEND_NON_APP_INVITE:
                trackerString = "39fh6ni";
                break;

            case LINK_TYPE_CONTACT_NON_APP_INVITE:
                int edition = PSUtil.GetPlatform();
                trackerString = "kw6b0za";
                break;
            case LINK_TYPE_SHARE_REFID:
                trackerString = "tlm3vr9";
                break;
            case LINK_TYPE_SHARE_DICTIONARY:
                trackerString = "3w0r2pi";
                break;
            default:
                trackerString = "b4ej9k9";
                break;
        }
        link = link.Replace("%DATA%",data);
        link = link.Replace("%TRACKER%", trackerString);
        return new DynamicLinkComponents(
          // The base Link.
          new System.Uri(link),
            // The prefix.
          "your-prefix.app.goo.gl")
        {
            AndroidParameters = new AndroidParameters(Application.identifier)
            {
                FallbackUrl = new Uri(link),
                MinimumVersion = 36
            },
            IOSParameters = new IOSParameters(Application.identifier)
            {
                FallbackUrl = new Uri(link)
            },
        };
    }
    public Uri CreateAndDisplayLongLink(string data = "",int type = LINK_TYPE_DEFAULT)
    {
        DynamicLinkComponents components = CreateDynamicLinkComponents(data,type);

        // The long link is built from the components locally; only the short-link path calls the
        // service.
        Uri longLink = components.LongDynamicLink;

        Debug.Log(string.Format("Long dynamic link {0}", longLink));
        return longLink;
    }

    /// <summary>
    /// Requests a short path with empty data and the default type, and keeps the default
    /// continuation that logs the result without saving it.
    /// </summary>
    public global::System.Threading.Tasks.Task<ShortDynamicLink> CreateAndDisplayShortLinkAsync()
    {
        DynamicLinkOptions options = new DynamicLinkOptions
        {
            PathLength = DynamicLinkPathLength.Short,
        };
        return CreateAndDisplayShortLinkAsync(options);
    }

    public global::System.Threading.Tasks.Task<ShortDynamicLink> CreateAndDisplayUnguessableShortLinkAsync(string data = "",bool saveDL = false, bool defaultContinue = true, int type = LINK_TYPE_DEFAULT)
    {
        // Returns null rather than a task before InitializeFirebase has run, so callers must check
        // for null.
        if (!FirebaseDynamicLink.firebaseInitialized)
        {
            return null;
        }
        DynamicLinkOptions options = new DynamicLinkOptions
        {
            PathLength = DynamicLinkPathLength.Unguessable,
        };
        return CreateAndDisplayShortLinkAsync(options, data,saveDL,defaultContinue,type);
    }

    private global::System.Threading.Tasks.Task<ShortDynamicLink> CreateAndDisplayShortLinkAsync(DynamicLinkOptions options, string data = "",bool saveDL = false, bool defaultContinue = true, int type = LINK_TYPE_DEFAULT)
    {
        DynamicLinkComponents components = this.CreateDynamicLinkComponents(data,type);
        Debug.LogWarning(string.Format("DeepLink: Long dynamic link {0}", components.LongDynamicLink));
        var shortLinkTask = DynamicLinks.GetShortLinkAsync(components, options);
        // With defaultContinue false, the caller gets the raw task and nothing is logged,
        // rewritten or saved. Either way the caller receives shortLinkTask, not the continuation,
        // so it can complete before generatedUrl is set or the link is queued.
        if (defaultContinue)
        {
            shortLinkTask.ContinueWith(task =>
            {
                if (task.IsCanceled)
                {
                    Debug.Log("DeepLink: Short link creation canceled");
                }
                else if (task.IsFaulted)
                {
                    Debug.Log(String.Format(
                        "DeepLink: Short link creation failed {0}", task.Exception.ToString()));
                    // A failed creation is also logged as an analytics event.
                    FirebaseAnalytics.LogEvent("missing_link");
                }
                else
                {
                    ShortDynamicLink link = task.Result;
                    Debug.Log(String.Format(
                        "DeepLink: Generated short link {0}", link.Url));
                    FirebaseDynamicLink.generatedUrl = link.Url.OriginalString;
                    // Only the last path segment of the service's short link is kept and appended
                    // to the game's own data URL.
                    FirebaseDynamicLink.generatedUrl = RefractorShortLink(FirebaseDynamicLink.generatedUrl,null);
                    Debug.Log("DeepLink: Final short link " + FirebaseDynamicLink.generatedUrl);
                    // The key depends on type: 1 gives the constant link read at init, 6 the
                    // dictionary link and 9 the mini link, with 5 and 2 mapped as written; other
                    // types enqueue nothing.
                    if (saveDL)
                    {
                        if(type == LINK_TYPE_DEFAULT)
                        {
                            generatedDLs.Enqueue(new KeyValuePair<string, string>("CONSTANT_DYNAMIC_LINK", FirebaseDynamicLink.generatedUrl));
                        }
                        else if(type == 5)
                        {
                            generatedDLs.Enqueue(new KeyValuePair<string, string>("BINGO_DYNAMIC_LINK", FirebaseDynamicLink.generatedUrl));
                        }
                        else if (type == 2)
                        {
                            generatedDLs.Enqueue(new KeyValuePair<string, string>("SHARE_REFID_DYNAMIC_LINK", FirebaseDynamicLink.generatedUrl));
                        }
                        else if(type == LINK_TYPE_SHARE_DICTIONARY)
                        {
                            generatedDLs.Enqueue(new KeyValuePair<string, string>("SHARE_DICTIONARY_DYNAMIC_LINK", FirebaseDynamicLink.generatedUrl));
                        }
                        else if(type == LINK_TYPE_MINI_9_GAME)
                        {
                            generatedDLs.Enqueue(new KeyValuePair<string, string>("CONSTANT_MINI_9_DYNAMIC_LINK", FirebaseDynamicLink.generatedUrl));
                        }
                        dlGenerated = true;
                        Debug.Log("DeepLink: Saving the constant dynamic link");
                       
                    }
                    else
                    {
                        Debug.Log("DeepLink: Wont be saving dynamic link...");
                    }
                    List<string> warnings = new List<string>(link.Warnings);
                    if (warnings.Count > 0)
                    {
                        Debug.Log("Warnings:");
                        foreach (var warning in warnings)
                        {
                            Debug.Log("  " + warning);
                        }
                    }
                }
                // For canceled or faulted tasks, reading Result throws inside the continuation;
                // since the continuation task is not returned, that exception does not reach the
                // caller.
                return task.Result;
            });
        }
        return shortLinkTask;
    }
    /// <summary>
    /// Only stored links of type 2 are acted on: each is decoded and passed to MultiPlayerGame for
    /// its check-and-remove step, and other types are skipped.
    /// </summary>
    public void HandleOldDynamicLinks()
    {
        if (dynamicLinksList.Count > 0)
        {
            foreach (var dl in dynamicLinksList)
            {
                int type = getLinkType(dl);
                if (type == LINK_TYPE_NON_APP_INVITE)
                {
                    UIController.isDLinkInviteInstall = true;
                    Dictionary<string, string> data = MultiPlayerGame.DecodeDataForNewGameStart(dl);
                    MultiPlayerGame.checkAndRemoveDLinkGame(data);
                }
            }
        }
    }
    public void HandleDynamicLinkReceivedManually(string data)
    {
        // An empty string is ignored; a null value is not checked here and would pass on to
        // linkReceivedFunc.
        if(data =="")
        {
            return;
        }
        Debug.Log("Dynamic link received manually from intent " + data);
        // The leading '=' makes Split('=')[1] return the raw data, so "1:Name:abc" becomes
        // "=1:Name:abc" and parses like a received URL.
        linkReceivedFunc("=" + data);
    }
    public string RefractorShortLink(string link,MultiPlayerGame mpGame = null)
    {
        string[] tokens = link.Split('/');
        string dynamicPart = tokens[tokens.Length - 1];
        string newUrl = string.Empty;
        int platform = PSUtil.GetPlatform();
        newUrl = "https://game.example/wpfr?data=";
        return newUrl + dynamicPart;
    }
    /// <summary>
    /// These values are the numbers getLinkType returns and that CreateDynamicLinkComponents and
    /// the save step branch on.
    /// </summary>
    public const int LINK_TYPE_DEFAULT = 1;

    public const int LINK_TYPE_NON_APP_INVITE = 2;

    public const int LINK_TYPE_FRIEND_NON_APP_INVITE = 3;

    public const int LINK_TYPE_CONTACT_NON_APP_INVITE = 4;

    public const int LINK_TYPE_SHARE_REFID = 5;

    public const int LINK_TYPE_SHARE_DICTIONARY = 6;

    public const int LINK_TYPE_BINGO = 7;

    public const int LINK_TYPE_BROADCAST_GAME = 8;

    public const int LINK_TYPE_MINI_9_GAME = 9;

    public static FirebaseDynamicLink instance;
    private Firebase.DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    public static bool firebaseInitialized = false;
    public static string receivedUrl = "";
    public static string generatedUrl = "";
    private bool dirtyBit = false;
    /// <summary>
    /// Starts true so Update does nothing until the dependency check succeeds.
    /// </summary>
    private bool firebaseInitUpdateExecuted = true;
    private static bool linkReceived = false;
    private List<string> dynamicLinksList;
    /// <summary>
    /// Filled by the short-link continuation and drained one entry per frame in Update, so
    /// PlayerPrefs is only written on the main thread.
    /// </summary>
    private Queue<KeyValuePair<string, string>> generatedDLs;
    private bool dlGenerated = false;
    private string dummyUrl = "https://game.example/ww_dynamic.html?data=100000000000001:Player:925eo:7";
}
