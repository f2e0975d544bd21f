/*
 * Holds one weekly quest (id, start and end timestamps, badge data and a list of SubQuest objects
 * parsed from a '|'-separated string) and round-trips it through a ':'-separated string built by
 * GetEncodedString and read by the string constructor. Beside the parsed list it keeps the raw
 * sub-quest string, questDetails, whose entries may hold an alternate after '*'.
 * LoadAlternateQuest swaps that alternate in at an index, and the two alternate checks inspect it.
 * Completion is not part of the encoded form, and marking it true notifies WeeklyQuests.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeeklyQuest
{
    #region Member Variables

    // the id of this quest.
    private int id;

    // this start timestamp of this quest.
    private long startTs;

    // this end time stamp of this quest.
    private long endTs;

    // the quests that are a part of this weekly closed.
    private List<SubQuest> quests;

    // the badge image name.
    private string badgeImageName;

    // the description of this quest.
    private string description;

    private string badgeName;
    private string badgeDescription;
    /// <summary>
    /// Not written by GetEncodedString, so a quest rebuilt from its encoded string always starts
    /// incomplete.
    /// </summary>
    private bool questCompleted = false;

    /// <summary>
    /// Raw '|'-separated sub-quest list, kept as the ninth encoded field. An entry such as "a*b"
    /// carries alternate "b" for that position.
    /// </summary>
    private string questDetails;

    #endregion

    #region Constructor
    /// <summary>
    /// Creates a weekly quest from its sub quest information.
    /// </summary>
    /// <param name="startTs">Start ts.</param>
    /// <param name="endTs">End ts.</param>
    public WeeklyQuest( int id, string questInfo, long startTs, long endTs, string badgeImageName, string description, string badgeName = "", string badgeDescription = "" )
    {
        this.id = id;
        this.startTs = startTs;
        this.endTs = endTs;
        quests = new List<SubQuest>();
        string [] subQuestString;
        if(!string.IsNullOrEmpty(questDetails)){
            subQuestString = questDetails.Split( '|' );
        }else{
            subQuestString = questInfo.Split( '|' );
        }
        
        // string.Split always returns at least one element, so even an empty questInfo yields one
        // SubQuest and QuestInfo never sees an empty list.
        foreach(string subQuestInfo in subQuestString){
            SubQuest q = new SubQuest( subQuestInfo );
            quests.Add( q );
        }
        this.badgeImageName = badgeImageName;
        this.description = description;
        questCompleted = false;
        this.badgeName = badgeName;
        this.badgeDescription = badgeDescription;
        // Stores the unparsed sub-quest string so the alternate-quest methods can later look up
        // '*' entries by index.
        this.questDetails = questInfo;
        this.UpdateDynamicQuestInfo();
    }

    public WeeklyQuest( string encodedStr)
    {
        // Expected field order is id, sub quests, start, end, badge image, description, badge
        // name, badge description, questDetails. A ':' inside any field would shift every later
        // index.
        string [] split = encodedStr.Split( ':' );
        id = System.Convert.ToInt32( split[0].Trim() );
        startTs = System.Convert.ToInt64( split[2].Trim() );
        endTs = System.Convert.ToInt64( split[3].Trim() );
        // questDetails is read only when all nine fields are present; a shorter string leaves it
        // null and disables alternate lookups.
        if(split.Length == 9){
            this.questDetails = split[8];
        }
        quests = new List<SubQuest>();
        string [] subQuestString = split[1].Split('|');
        // questDetails is used as the source of sub-quests only when field 1 is empty.
        if(string.IsNullOrEmpty(split[1]) && !string.IsNullOrEmpty(questDetails)){
            subQuestString = questDetails.Split('|');
        }
        
        foreach(string subQuestInfo in subQuestString){
            SubQuest q = new SubQuest( subQuestInfo );
            quests.Add( q );
        }
        badgeImageName = split[4];
        description = split[5];
        questCompleted = false;
        if(split.Length > 6){
            badgeName = split[6];
            badgeDescription = split[7];
        }
        this.UpdateDynamicQuestInfo();
    }
    #endregion

    #region Public API
    public int Id
    {
        get { return id; }
    }

    public List <SubQuest> Quests
    {
        get { return quests; }
    }

    public long StartTs
    {
        get { return startTs; }
    }

    public long EndTs
    {
        get { return endTs; }
    }

    public string Description
    {
        get { return description; }
    }

    public string BadgeImageName
    {
        get { return badgeImageName; }
    }

    public bool QuestCompleted
    {
        get { return questCompleted;}

        // Sets the quest completion information and stores alongside the time when the quest was completed.
        set{
            questCompleted = value;
            if(value){
                // Only a change to true notifies WeeklyQuests; setting false just clears the flag.
                WeeklyQuests.SetQuestCompleteEndTime();
            }
        }
    }

    public string QuestInfo
    {
        get{
            string returnType = "";
            foreach(SubQuest q in quests){
                returnType += q.GetEncodedInfo() + "|";
            }
            // Drops the trailing '|'. For encoded parts "A" and "B" the loop builds "A|B|" and
            // this returns "A|B".
            returnType = returnType.Substring(0,returnType.Length - 1);
            return returnType;
        }
    }

    public string BadgeName{
        get{
            return badgeName;
        }

        set{
            badgeName = value; 
        }
    }

    public string BadgeDescription{
        get{
            return badgeDescription;
        }

        set{
            badgeDescription = value; 
        }
    }


    public void LoadAlternateQuest(int subQuestIndexToLoad){
        string copyOfQuestDetails = questDetails;
        if(string.IsNullOrEmpty(copyOfQuestDetails)){
            return;
        }
        string [] splitCopy = copyOfQuestDetails.Split('|');
        // The index must be within the '|' entries of questDetails, otherwise the array access
        // throws.
        string alternateQuest = splitCopy[subQuestIndexToLoad];
        if(!alternateQuest.Contains("*")){
            Logger.LogError(ModuleID.QUEST, "No alternate quest found.. Please check the issue.");
        }else{
            Logger.Log(ModuleID.QUEST, "We will replace the curr sub quest with the alternate quest"); 
            string [] alternateQuestFromServer = alternateQuest.Split('*');
            // For entry "a*b" the sub quest at this index becomes SubQuest("b"). questDetails
            // itself is left as it was.
            quests[subQuestIndexToLoad] = new SubQuest(alternateQuestFromServer[1]);
            Logger.Log(ModuleID.QUEST, "QUest has been replaced");
            this.UpdateDynamicQuestInfo();
        }
    }

    public bool isAlternateQuestAvailable(int subQuestIndex){
        // An id of 0, missing questDetails or an index of -1 all report no alternate without
        // touching the string.
        if(id == 0 || string.IsNullOrEmpty(questDetails) || subQuestIndex == -1){
            return false;
        }
        string copyOfQuestDetails = questDetails;
        
            string [] splitCopy = copyOfQuestDetails.Split('|');
            string alternateQuest = splitCopy[subQuestIndex];
            if(alternateQuest.Contains("*")){
                return true;
            }
            return false;
    }

    public bool IsAlternateQuestAlreadyInUse(int index)
    {
        bool isSolved = false;
        // read from questDetails
        if(string.IsNullOrEmpty(questDetails)){
            return isSolved;
        }
        string [] splitted = questDetails.Split('|');
        string[] questDetailSubQuestIndex;
        if ( splitted[index].Contains( "*" ) ) {
            questDetailSubQuestIndex = splitted[index].Split( '*' );
        } else {
            questDetailSubQuestIndex = new string[] { splitted[index] };
        }

        // Only the first '*' part (cnt == 1) is checked for solvability. For "12$x*15$y",
        // CheckIfQuestSolvable(12) returning false gives true. Later parts are still split and
        // converted, so each must start with an integer before '$'.
        int cnt = 0;
        foreach ( string subQuestsInfo in questDetailSubQuestIndex ) {
            cnt++;
            string[] details = subQuestsInfo.Split( '$' );
            int subQuestIndex = System.Convert.ToInt32( details[0].Trim() );
            if ( !WeeklyQuests.CheckIfQuestSolvable( subQuestIndex ) && cnt == 1 ) {
                isSolved = true;
                break;
            }
        }
        return isSolved;
    }
    public void RefreshSubQuests(){
        // Re-encoding first means field 1 reflects the current quests list. Concatenating a null
        // questDetails adds nothing, so the result still splits into nine fields, the last one
        // empty.
        string [] split = this.GetEncodedString().Split( ':' );
        if(split.Length == 9){
            this.questDetails = split[8];
        }
        quests = new List<SubQuest>();
        string [] subQuestString = split[1].Split( '|' );
        // Unlike the string constructor, a non-empty questDetails replaces field 1 here even when
        // field 1 has content. The raw entries, including any '*' parts, go to SubQuest unchanged.
        if(!string.IsNullOrEmpty(questDetails)){
            subQuestString = questDetails.Split( '|' );
        }
        
        foreach(string subQuestInfo in subQuestString){
            SubQuest q = new SubQuest( subQuestInfo );
            quests.Add( q );
        }
    }
    public string GetEncodedString(){
        // UpdateDynamicQuestInfo runs before the fields are read, just as it runs at the end of
        // each constructor and of LoadAlternateQuest.
        this.UpdateDynamicQuestInfo();
        return id.ToString() + ":" + QuestInfo + ":" + startTs.ToString() + ":" + endTs.ToString() + ":" + badgeImageName + ":" + description + ":" + badgeName + ":" + badgeDescription + ":" + questDetails ;
    }

    public void UpdateDynamicQuestInfo(){

    }
    #endregion
}
