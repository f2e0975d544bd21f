/*
 * Toggles an indicator for whether the opponent of the assigned game is online. With no game set,
 * or a finished game, the indicator keeps its current state.
 */
using UnityEngine;

public class GamePanel : MonoBehaviour
{
    public MultiPlayerGame selfGame;

    public void checkAndShowOnline()
    {
        if (selfGame == null || selfGame.GameOver)
        {
            return;
        }

        string oppRefId = selfGame.GetOpponentRefId();

        ProfileData pfData = ProfileManager.GetProfileData(oppRefId, false);

        if (pfData != null && pfData.isOnline())
        {
            // The indicator is the fourth child of the first child. A missing profile counts as
            // offline.
            transform.GetChild(0).GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
        }
    }
}
