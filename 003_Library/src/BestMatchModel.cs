/*
 * Plain data for one best-match entry: name, refId, fbId and url.
 */
using UnityEngine;

public class BestMatchModel
{
    public string name;
    public string refId;
    public string fbId;
    public string url;
}
