/*
 * Plain data record for one matched player: ids, name, average word score and online flag.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class BestMatchObj
{
    public string refId = "";
    public string fbId = "";
    public string name = "";
    public int avgWordScore = 0;
    public bool isOnline = false;
}
