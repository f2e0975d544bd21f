/*
 * Runs the bottom bar of the broadcast game screen. Its click handlers forward to
 * GameController.data and log taps through BroadcastController, and other code calls its public
 * toggles to show, dim or disable the shuffle, recall, more and move buttons. Awake publishes the
 * component through the static instance, and OnEnable needs BroadcastTopHUD.instance to exist
 * already so it can turn its ripples back on. The shuffle slot shows either shuffle or recall,
 * depending on whether GameController.data reports a free UI slot.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using WELREREN;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BroadcastBottomHUD : MonoBehaviour
{
    public static BroadcastBottomHUD instance;

    [Space]
    [Header("BUTTON REFERENCES")]
    public GameObject shuffleButton;
    public GameObject recallButton;
    public GameObject moreButton;
    public GameObject lessButton;

    [Space]
    [Header("CANVAS GROUP REFERENCES")]
    public CanvasGroup shuffleSection;
    public CanvasGroup moreSection;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public GameObject makeYourMoveButton;
    public TMP_Text makeYourMoveButtonText;
    public RectTransform swapConfirmationPanel;
    public Button swap;
    public Button superSwap;
    public WELRERENGradient makeYourMoveButtonWELRERENGradient;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        BroadcastTopHUD.instance.ripples.SetActive(true);
    }

    public void MoreButtonClicked()
    {
        GameController.data.MoreButtonClicked();
        BroadcastController.instance.SendTracking(GameController.currentGame, "more");
    }

    public void ShuffleButtonClicked()
    {

        // Shuffling is ignored while the more panel is open, and nothing is tracked in that case.
        if (GameController.data.IsGameBoardMorePanelEnabled())
            return;

        GameController.data.ShuffleUITiles();
        BroadcastController.instance.SendTracking(GameController.currentGame, "shuffle");
    }

    public void MakeAMoveButtonClicked()
    {
        bool tileKilled;
        GameController.data.ShowApplyConfirmDialog(out tileKilled);
        // Ripples are hidden only when the current tiles form a valid word; otherwise they keep
        // running after the confirm dialog is requested.
        if (GameController.data.CheckForValidWord())
        {
            BroadcastTopHUD.instance.ripples.SetActive(false);
        }
    }

    public void RecallButtonClicked()
    {
        GameController.data.RecallButtonClicked();
    }

    public void LessButtonClicked()
    {
        GameController.data.LessButtonClicked();
    }

    public void DisableMakeYourMoveButton()
    {
        EnableDisableMakeYourMoveButton(false);
    }

    public void EnableMakeYourMoveButton()
    {
        EnableDisableMakeYourMoveButton(true);
    }

    private void EnableDisableMakeYourMoveButton(bool enable)
    {
        // A zero-length fade first returns the image to full opacity, so the disabled look comes
        // from the gradient colours, not from transparency.
        makeYourMoveButton.GetComponent<Image>().DOFade(1, 0);
        if (enable)
        {
            // Enabled uses Gradients1 entries 5 and 6, disabled uses 11 and 12; OnThemedSetup must
            // run afterwards for the new entries to show.
            makeYourMoveButtonWELRERENGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._5);
            makeYourMoveButtonWELRERENGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._6);

        }
        else
        {
            makeYourMoveButtonWELRERENGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
            makeYourMoveButtonWELRERENGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
        }
        makeYourMoveButtonWELRERENGradient.OnThemedSetup();
    }

    public void EnableDisableButtonsOtherThanMore(bool enable)
    {
        // The more button is always left fully visible and clickable; only the shuffle or recall
        // button follows enable.
        ToggleMoreButtonStateAndAction(true, true);
        ToggleShuffleVisibility(enable, enable);
    }

    public void EnableOrDisableShuffleButton(bool enable, bool action)
    {
        // After game over the slot is always dimmed, but action still decides whether its button
        // takes clicks.
        if (enable && !GameController.currentGame.GameOver)
        {
            ToggleShuffleVisibility(true, action);
        }
        else
        {
            ToggleShuffleVisibility(false, action);
        }
    }

    public void ToggleMoreButtonStateAndAction(bool state, bool action)
    {

        // state sets the look (alpha 1 or 0.5) and action sets whether the Button takes clicks, so
        // a button can look active yet be unclickable.
        if (state)
        {
            moreSection.alpha = 1;
        }
        else
        {
            moreSection.alpha = 0.5f;
        }

        if (action)
        {

            moreButton.GetComponent<Button>().enabled = true;
        }
        else
        {
            moreButton.GetComponent<Button>().enabled = false;
        }
    }

    public void ToggleShuffleVisibility(bool state, bool action)
    {
        // When GetFreeUISlot returns a slot, recall replaces shuffle. Alpha applies to the whole
        // shared section, but only the visible button's Button component is switched; the hidden
        // one keeps its earlier enabled state.
        if (GameController.data.GetFreeUISlot() != null)
        {
            shuffleButton.SetActive(false);
            recallButton.SetActive(true);
            if (state)
            {
                shuffleSection.alpha = 1;
            }
            else
            {
                shuffleSection.alpha = 0.5f;
            }
            recallButton.GetComponent<Button>().enabled = action;
        }
        else
        {
            shuffleButton.SetActive(true);
            recallButton.SetActive(false);
            if (state)
            {
                shuffleSection.alpha = 1;
            }
            else
            {
                shuffleSection.alpha = 0.5f;
            }
            shuffleButton.GetComponent<Button>().enabled = action;
        }
    }

    public void ToggleMorePanelButton(bool moreEnabled)
    {
        if (moreEnabled)
        {
            moreButton.SetActive(true);
            lessButton.SetActive(false);
        }
        else
        {
            moreButton.SetActive(false);
            lessButton.SetActive(true);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    public void SuperSwapApplied()
    {
        // Order matters: the swap is applied and the move button disabled before the swap plays,
        // the popup closes only if its block is enabled, and the game stays paused only while the
        // in-game profile card is active.
        GameController.data.ApplySuperSwap();
        DisableMakeYourMoveButton();
        ToggleMoreButtonStateAndAction(true, true);
        GameController.currentGame.PlaySuperSwap();
        if (GameController.data.IsGameBoardSuperSwapBlockEnabled())
        {
            GameBoardSuperSwapPopup.instance.CloseSuperSwap(true);
        }
        if (ProfileCard.inGameInstance != null && ProfileCard.inGameCard.activeSelf)
        {
            GameController.data.paused = true;
        }
        else
        {
            GameController.data.paused = false;
        }
        if (PowerupManager.instance != null)
        {
            PowerupManager.instance.UpdatePowerUpData();
        }

        GameController.data.canSwapTiles = false;
    }
}
