/*
 * Confirmation popup for resigning the current game. Opening tracks a view with the game id and
 * reports a popup as opened. Awake subscribes CloseButtonClicked to a static event so
 * RaiseOnCloseButtonClicked can close it from elsewhere, and OnDestroy unsubscribes. Resign
 * confirms the dialog and calls ResignOptionSelected, while cancel calls CancelButtonClicked; both
 * report the popup as closed and slide it out. When the outro sequence is killed, user input is
 * re-enabled and the object deactivated, which destroys it through OnDisable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameBoardResignGamePopup : MonoBehaviour
{
    [Space(25)]
    [Header("FOR ANIMATION")]
    [SerializeField]
    private RectTransform panel;
    [SerializeField]
    private Image popupBackground;

    private static System.Action OnCloseButtonClicked;


    private bool showAd = false;
    //  Event Handling Code
    public static void RaiseOnCloseButtonClicked()
    {
        // A no-op when nothing is subscribed.
        OnCloseButtonClicked?.Invoke();
    }

    void Awake()
    {
        OnCloseButtonClicked += CloseButtonClicked;
    }

    public void Init()
    {
        Track.TrackCounter("dialog", GameController.currentGame.GameId, "", "resign", "view");
        GameController.RaiseOnPopupOpened(true);
        IntroAnimation();
    }

    private void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, null);
    }

    private void OutroAnimation()
    {
        Sequence sequence = AnimationManager.Style.CloseSlideupPopupNew(panel, popupBackground);

        sequence.OnKill(() =>
        {
            Util.EnableUserInputs(true);
            if (showAd)
            {
                GameController.data.ShowInterstitialAfterAnim();
            }
            gameObject.SetActive(false);
        });
    }

    public void CloseButtonClicked()
    {
        SoundController.data.playTap();
        GameController.RaiseOnPopupOpened(false);
        OutroAnimation();
        GameController.data.CancelButtonClicked();
    }

    public void ResignButtonClicked()
    {
        SoundController.data.playTap();
        GameController.data.ConfirmDialog();
        GameController.data.ResignOptionSelected();
        GameController.RaiseOnPopupOpened(false);
        OutroAnimation();
    }

    void OnDisable()
    {
        Destroy(gameObject);
    }

    protected void OnDestroy()
    {
        // Keeps the static event from holding a handler on a destroyed popup.
        OnCloseButtonClicked -= CloseButtonClicked;
    }


}
