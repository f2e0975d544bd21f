/*
 * Drives an FTUE popup that registers itself as the static instance on Awake. One button destroys
 * it, turns the camera on and triggers the game's back action. The other animates it closed, turns
 * the camera on and unpauses the game.
 */
using UnityEngine;

public class WordenGameFtuePopup : MonoBehaviour
{
    public static WordenGameFtuePopup instance;

    public GameObject screen;
    void Awake()
    {
        instance = this;
        screen = this.gameObject;
    }

    public void StartHomeFtueForVariant2()
    {
        Track.TrackCounter("ftue", "ftue_12", "new_game");
        screen.SetActive(false);
        Destroy(screen);
        GameController.data.ToggleCamera(true);
        // start home ftue
        GameController.data.BackButtonClicked(false);


       
    }

    public void DismissFtuePopup()
    {
        Track.TrackCounter("ftue", "ftue_12", "keep_practicing");
        GetComponent<Animator>().SetBool("closePopup", true);
        GameController.data.ToggleCamera(true);
        GameController.data.paused = false;
    }

   

}
