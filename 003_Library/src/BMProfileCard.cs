/*
 * Stores an opponent reference id and an index on a card object, which init sets and the
 * properties expose read-only.
 */
using UnityEngine;

public class BMProfileCard : MonoBehaviour
{
    [SerializeField]
    private string oppRefId = string.Empty;
    [SerializeField]
    private int index = -1;
    public string OppRefId => this.oppRefId;
    public int Index => this.index;

    public void init(string refId, int index)
    {
        this.oppRefId = refId;
        this.index = index;
    }

}
