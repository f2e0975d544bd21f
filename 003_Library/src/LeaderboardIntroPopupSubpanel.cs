/*
 * Base type letting the popup start any subpanel through untyped arguments.
 */
using UnityEngine;

public abstract class LeaderboardIntroPopupSubpanel : MonoBehaviour
{
    public abstract void Init(params object[] args);
}
