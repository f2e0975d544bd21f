/*
 * Holds a request record (game, move count, completion handler) and a component that stores
 * opponent details and shows the opponent's name; PostShow must run after Awake has set the static
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.ComponentModel;

public class BWRequest
{
    public MultiPlayerGame mp;
    public int moveCount;
    public RunWorkerCompletedEventHandler r;
    public BWRequest(MultiPlayerGame mp, int moveCount, RunWorkerCompletedEventHandler r)
    {
        this.mp = mp;
        this.moveCount = moveCount;
        this.r = r;
    }
}
public class BotWaitAnim : MonoBehaviour
{

    public static BotWaitAnim instance;

    public TMP_Text name;
    public Image profileImage;
    public Text nameLetter;

    string oppName = "";
    string oppFid = "";
    string oppRefId = "";
    Dictionary<string, string> oppInfo;

    private void Awake()
    {
        // Each Awake overwrites this, so the last instance to wake is the one reachable through
        // instance.
        instance = this;
    }

    public void PostShow(Dictionary<string, string> oppInfo, string refId)
    {
        this.oppInfo = oppInfo;
        // A missing "nm" or "fid" key throws before the label is updated.
        oppName = oppInfo["nm"];
        oppFid = oppInfo["fid"];
        oppRefId = refId;
        name.text = oppName;
    }
}
