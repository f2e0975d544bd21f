/*
 * Abstract base for panels that show one multiplayer game. Subclasses supply init and
 * ReloadOpponentImage, and checkAndShowOnline reads the shared selfGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public abstract class BasicMovePanel: MonoBehaviour
{
    public delegate void delegateFunction(MultiPlayerGame mpgame);
    public MultiPlayerGame selfGame = null;
    public IEnumerator coroutine = null;

    public abstract void init(MultiPlayerGame mObj, delegateFunction callback);
    public abstract void ReloadOpponentImage();

    public void checkAndShowOnline()
    {
        if (selfGame == null)
            return;
        string opponentId = selfGame.GetOpponentRefId();
        ProfileData opponent = ProfileManager.GetProfileData(opponentId,false);

        // Shows the third child of the first child only when the opponent's profile is found and
        // online. It is hidden when no profile is found.
        if (opponent != null && opponent.isOnline())
        {
            gameObject.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
        }
        else
            gameObject.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
        return;
    }
}
