/*
 * Holds one quest's configuration and converts it to and from JSON. It can be filled in two ways.
 * The JSONObject constructor copies each short key it finds into the matching property. The string
 * constructor and LoadFromString instead deserialize with Newtonsoft through the JsonProperty
 * names and copy every private field across. ToString serializes with those same names, so its
 * output can be loaded back by LoadFromString. The JSONObject path reads no id, status,
 * curProgress, reqProgress, timeLimit, params or pkgName keys, so those properties are filled only
 * from a JSON string or by callers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


public class QuestConfigData
{
    #region PrivateMDocFields

    private string _id;
    /// <summary>
    /// Stays 0 when the source has no qp key.
    /// </summary>
    private int _questPriority = 0;
    private int _bucketId;
    /// <summary>
    /// Lists start empty rather than null, so the JSONObject constructor can Add to them directly.
    /// </summary>
    private List<int> _gameShownIds = new List<int>();
    private string _desc;
    private List<int> _clients = new List<int>();
    /// <summary>
    /// These start at -1 and keep that value whenever the source lacks their key, so -1 is what a
    /// missing key leaves behind.
    /// </summary>
    private int _crossGame = -1;
    private int _priority;
    /// <summary>
    /// Unlike the lists, _params and _relatedQuests stay null when their keys are absent.
    /// </summary>
    private string _params = null;
    private int _payerFlag;
    private float _reward;
    private int _gameHost = -1;
    private List<string> _countries = new List<string>();
    private int _enabled = -1;
    private string _questType;
    private int _eligibleAfterDays = -1;
    private string _relatedQuests = null;

    #endregion

    #region NonMDocFields

    /// <summary>
    /// Of the fields below, the JSONObject constructor fills only the first seven; the rest arrive
    /// through JSON strings or setters.
    /// </summary>
    private bool _dailyQuest;
    private string _cr;
    private string _link;
    private int _frequency;
    private string _creatives;
    private string _countryString;
    private string _bucketType;
    private string _questStatus;
    private int _currProgress;
    private int _reqdProgress;
    private int _timeLimit;
    private string _crossGameParams;
    private string _appName;

    #endregion
    
    #region Constructors

    public QuestConfigData() { }

    public QuestConfigData(JSONObject questData)
    {
        // A null source leaves every field at its initializer.
        if (questData == null)
            return;
        
        //MDOC fields
        if (questData.HasField("qp"))
            QuestPriority = (int)questData.GetField("qp").i;
        if (questData.HasField("p"))
            Priority = (int)questData.GetField("p").i;
        if (questData.HasField("pa"))
            Params = questData.GetField("pa").str;
        if(questData.HasField("pf"))
            PayerFlag = (int)questData.GetField("pf").i;
        if (questData.HasField("b"))
            BucketId = (int)questData.GetField("b").i;
        if (questData.HasField("d"))
            Desc = questData.GetField("d").str;
        // List keys append their elements in order, for example a cl of [3,5] turns an empty
        // Clients into [3,5].
        if (questData.HasField("cl"))
        {
            JSONObject list = questData.GetField("cl");
            foreach (JSONObject cl in list)
                Clients.Add((int)cl.i);
        }
        if (questData.HasField("col"))
        {
            JSONObject list = questData.GetField("col");
            foreach (JSONObject cl in list)
                Countries.Add(cl.str);
        }
        // re is read through the float accessor, unlike the integer keys around it.
        if (questData.HasField("re"))
            Reward = questData.GetField("re").f;
        if (questData.HasField("cg"))
            CrossGame = (int)questData.GetField("cg").i;
        if (questData.HasField("enabled"))
            Enabled = (int)questData.GetField("enabled").i;
        if (questData.HasField("ea"))
            EligibleAfterDays = (int)questData.GetField("ea").i;
        if (questData.HasField("gs"))
        {
            JSONObject list = questData.GetField("gs");
            foreach (JSONObject cl in list)
                GameShownIds.Add((int)cl.i);
        }
        if (questData.HasField("gh"))
            GameHost = (int)questData.GetField("gh").i;
        if (questData.HasField("qt"))
            QuestType = questData.GetField("qt").str;
        if (questData.HasField("r"))
            RelatedQuests = questData.GetField("r").str;

        // dq is read through the boolean accessor.
        if (questData.HasField("dq"))
            this.DailyQuest = questData.GetField("dq").b;
        if (questData.HasField("cr"))
            Cr = questData.GetField("cr").str;
        if (questData.HasField("link"))
            Link = questData.GetField("link").str;
        if (questData.HasField("f"))
            Frequency = (int)questData.GetField("f").i;
        if (questData.HasField("creatives"))
            Creatives = questData.GetField("creatives").str;
        if (questData.HasField("country"))
            CountryString = questData.GetField("country").str;
        if (questData.HasField("bt"))
            BucketType = questData.GetField("bt").str;
    }

    /// <summary>
    /// Runs LoadFromString on a freshly built object, so a JSON null leaves the field initializers
    /// in place.
    /// </summary>
    public QuestConfigData(string questData)
    {
        LoadFromString(questData);
    }

    #endregion
    
    public override string ToString()
    {
        // Serializes the public properties under their JsonProperty names, giving keys such as qp,
        // b and gs that LoadFromString reads back.
        return JsonConvert.SerializeObject(this);
    }

    public void LoadFromString(string data)
    {
        // Deserializing builds a temporary object through the parameterless constructor and the
        // property setters; its fields are then copied into this instance one by one.
        QuestConfigData questConfigData = JsonConvert.DeserializeObject<QuestConfigData>(data);
        // A JSON null yields null and leaves this object unchanged.
        if(questConfigData == null)
            return;
        
        _id = questConfigData._id;
        _questPriority = questConfigData._questPriority;
        _bucketId = questConfigData._bucketId;
        // Lists are taken by reference from the temporary object, which is then dropped, so this
        // instance alone holds them.
        _gameShownIds = questConfigData._gameShownIds;
        _desc = questConfigData._desc;
        _clients = questConfigData._clients;
        _crossGame = questConfigData._crossGame;
        _priority = questConfigData._priority;
        _params = questConfigData._params;
        _payerFlag = questConfigData._payerFlag;
        _reward = questConfigData._reward;
        _gameHost = questConfigData._gameHost;
        _countries = questConfigData._countries;
        _enabled = questConfigData._enabled;
        _questType = questConfigData._questType;
        _eligibleAfterDays = questConfigData._eligibleAfterDays;
        _relatedQuests = questConfigData._relatedQuests;
        _dailyQuest = questConfigData._dailyQuest;
        _cr = questConfigData._cr;
        _link = questConfigData._link;
        _frequency = questConfigData._frequency;
        _creatives = questConfigData._creatives;
        _countryString = questConfigData._countryString;
        _bucketType = questConfigData._bucketType;
        _questStatus = questConfigData._questStatus;
        _currProgress = questConfigData._currProgress;
        _reqdProgress = questConfigData._reqdProgress;
        _timeLimit = questConfigData._timeLimit;
        _appName = questConfigData._appName;
        // Every field from both regions is copied here, so a new field needs its own line in this
        // list or it will not survive a load.
        _crossGameParams = questConfigData._crossGameParams;
    }
    
    #region PublicMDocProperties

    /// <summary>
    /// id has no short key and is not read by the JSONObject constructor.
    /// </summary>
    [JsonProperty("id")]
    public string Id { get => _id; set => _id = value; }
    
    [JsonProperty("qp")]
    public int QuestPriority { get => _questPriority; set => _questPriority = value; }
    
    [JsonProperty("b")]
    public int BucketId { get => _bucketId; set => _bucketId = value; }
    
    [JsonProperty("gs")]
    public List<int> GameShownIds { get => _gameShownIds; set => _gameShownIds = value; }
    
    [JsonProperty("d")]
    public string Desc { get => _desc; set => _desc = value; }
    
    [JsonProperty("cl")]
    public List<int> Clients { get => _clients; set => _clients = value; }
    
    [JsonProperty("cg")]
    public int CrossGame { get => _crossGame; set => _crossGame = value; }
    
    [JsonProperty("p")]
    public int Priority { get => _priority; set => _priority = value; }
    
    [JsonProperty("pa")]
    public string Params { get => _params; set => _params = value; }
    
    [JsonProperty("pf")]
    public int PayerFlag { get => _payerFlag; set => _payerFlag = value; }
    
    /// <summary>
    /// Stored as a float, unlike the other numeric settings.
    /// </summary>
    [JsonProperty("re")]
    public float Reward { get => _reward; set => _reward = value; }
    
    [JsonProperty("gh")]
    public int GameHost { get => _gameHost; set => _gameHost = value; }
    
    [JsonProperty("col")]
    public List<string> Countries { get => _countries; set => _countries = value; }
    
    [JsonProperty("enabled")]
    public int Enabled { get => _enabled; set => _enabled = value; }
    
    [JsonProperty("qt")]
    public string QuestType { get => _questType; set => _questType = value; }
    
    [JsonProperty("ea")]
    public int EligibleAfterDays { get => _eligibleAfterDays; set => _eligibleAfterDays = value; }
    
    [JsonProperty("r")]
    public string RelatedQuests { get => _relatedQuests; set => _relatedQuests = value; }

    #endregion
    
    #region PublicNonMDocProperties

    [JsonProperty("dq")]
    public bool DailyQuest { get => _dailyQuest; set => _dailyQuest = value; }
    
    [JsonProperty("cr")]
    public string Cr { get => _cr; set => _cr = value; }
    
    [JsonProperty("link")]
    public string Link { get => _link; set => _link = value; }
    
    [JsonProperty("f")]
    public int Frequency { get => _frequency; set => _frequency = value; }
    
    [JsonProperty("creatives")]
    public string Creatives { get => _creatives; set => _creatives = value; }
    
    [JsonProperty("country")]
    public string CountryString { get => _countryString; set => _countryString = value; }
    
    [JsonProperty("bt")]
    public string BucketType { get => _bucketType; set => _bucketType = value; }
    
    /// <summary>
    /// This key and the five after it use long names and are filled only from JSON strings or by
    /// direct assignment.
    /// </summary>
    [JsonProperty("status")]
    public string QuestStatus { get => _questStatus; set => _questStatus = value; }
    
    [JsonProperty("curProgress")]
    public int CurrProgress { get => _currProgress; set => _currProgress = value; }
    
    [JsonProperty("reqProgress")]
    public int ReqdProgress { get => _reqdProgress; set => _reqdProgress = value; }
    
    [JsonProperty("timeLimit")]
    public int TimeLimit { get => _timeLimit; set => _timeLimit = value; }
    
    /// <summary>
    /// Maps to the params key, which is different from pa, the key that feeds Params.
    /// </summary>
    [JsonProperty("params")]
    public string CrossGameParams { get => _crossGameParams; set => _crossGameParams = value; }
    
    [JsonProperty("pkgName")]
    public string AppName { get => _appName; set => _appName = value; }
    
    #endregion
}
