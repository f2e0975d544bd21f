/*
 * Fills one store entry's title, info and button text and points both the whole panel and its
 * button at the same click handler. SetState switches the button between enabled and disabled and
 * toggles the attached UI effects the opposite way. ShowTimer turns the entry into a countdown.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Coffee.UIExtensions;

public class StoreItemPanel : MonoBehaviour
{
    public StoreScreen.PackageCategories packageCategory;

    public Button panelAction;
    public Button action;
    public TMP_Text actionText;
    public Image art;
    public TMP_Text title;
    public TMP_Text info;

    [SerializeField]private List<UIEffect> _uiEffects;
            

    public void Init(string titleText, string infoText, string buttonText, UnityAction clickFunction)
    {
        if (packageCategory == StoreScreen.PackageCategories.COIN_PURCHASE)
        {
            // Coin titles of four or more characters get a comma after the first digit, so "5000"
            // becomes "5,000".
            if (titleText.Length > 3)
            {
                titleText = titleText.Insert(1, ",");
            }
        }

        title.text = titleText;
        info.text = infoText;
        actionText.text = buttonText;
        // A null handler leaves the existing listeners in place. Otherwise clearing first keeps
        // repeated Init calls from adding the same handler several times.
        if (clickFunction != null)
        {
            panelAction.onClick.RemoveAllListeners();
            panelAction.onClick.AddListener(clickFunction);
            action.onClick.RemoveAllListeners();
            action.onClick.AddListener(clickFunction);
        }
    }

    public void SetState(bool state = true)
    {
        if (state)
        {
            EnableState();
        }
        else
        {
            DisableState();
        }
    }

    void EnableState()
    {
        action.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.ENABLE;
        if(packageCategory == StoreScreen.PackageCategories.POWERUP_PURCHASE)
        {
            // Only powerup packages switch the enabled button to its orange variant.
            action.GetComponent<ButtonController>().isOrangeEnabledButton = true;
        }
        // The effects are off while the item is purchasable and on while it is disabled.
        foreach (var item in _uiEffects)
        {
            item.enabled = false;
        }
    }

    void DisableState()
    {
        action.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.DISABLE;
        foreach (var item in _uiEffects)
        {
            item.enabled = true;
        }
    }

    public void ShowTimer(long timeLeft)
    {
        
        title.text = "Watch again in";
        // Hands the info label to its Timer component, which needs to be present on that object,
        // with the remaining time as its target.
        Timer timer = info.gameObject.GetComponent<Timer>();
        timer.forCoinReward = true;
        timer.enabled = true;
        timer.finalTime = timeLeft;
    }
}
