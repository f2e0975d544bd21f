/*
 * Confirmation popup for passing a turn. Awake adds CloseButtonClicked to a static event so other
 * code can close the open popup through RaiseOnCloseButtonClicked, and OnDestroy removes it.
 * Cancel tells GameController to cancel; pass confirms the dialog and skips the turn. Both report
 * the popup as closed and slide it out. When the outro sequence is killed, user input is
 * re-enabled, the object is deactivated and the game unpaused, and OnDisable then destroys it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameBoardPassPopup : MonoBehaviour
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
        // Does nothing when no popup is subscribed.
        OnCloseButtonClicked?.Invoke();
    }

    void Awake()
    {
        OnCloseButtonClicked += CloseButtonClicked;
    }

    public void Init()
    {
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
            gameObject.SetActive(false);
            GameController.data.paused = false;
        });
    }

    public void CloseButtonClicked()
    {
        SoundController.data.playTap();
        GameController.RaiseOnPopupOpened(false);
        OutroAnimation();
        GameController.data.CancelButtonClicked();
    }

    public void PassButtonClicked()
    {
        SoundController.data.playTap();
        GameController.data.ConfirmDialog();
        GameController.data.SkipTurn();
        GameController.RaiseOnPopupOpened(false);
        OutroAnimation();
    }

    void OnDisable()
    {
        Destroy(gameObject);
    }

    protected void OnDestroy()
    {
        // Unsubscribing keeps the static event from calling into a destroyed popup.
        OnCloseButtonClicked -= CloseButtonClicked;
    }
}
