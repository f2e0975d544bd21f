/*
 * Shows the best-match list in a recycling scroll view. Initialize calls Show only when the first
 * parameter is an int, passing it with the list count, and the back button hides the view before
 * navigating back.
 */
using UnityEngine;
using WellaLor;

public class BestMatchCarouselPopup : PopupScreen
{
    [SerializeField]
    private ScrollRecyclerController scrollRecyclerController;

    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0 && parameters[0] is int)
        {
            scrollRecyclerController.Show(BestMatchScroll.BestMatchList.Count, (int)parameters[0]);
        }

        return base.Initialize(parameters);
    }

    public void BackButtonPressed()
    {
        SoundController.data.playTap();
        scrollRecyclerController.Hide();
        PSScreenManager.BackActionOnFocus();
    }
}
