/*
 * Shows or hides the native status bar through StatusBarManager, based on whether a vertical size
 * delta is zero. Awake caches the RectTransform and runs the dimensions-change hook, which is
 * empty here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

internal class StatusBarController : UIBehaviour
{
    private bool _isStatusBarEnabled = false;
    private RectTransform _rectTransform;

    public bool IsStatusBarEnabled
    {
        get
        {
            return this._isStatusBarEnabled;
        }

        set
        {
            this._isStatusBarEnabled = value;

            // Enabling sets the slide animation and the light style before Show(true), while
            // disabling only calls Show(false).
            if (value)
            {
                StatusBarManager.BarAnim(StatusBarManager.UIStatusBarAnimation.UIStatusBarAnimationSlide);
                StatusBarManager.BarStyle(StatusBarManager.UIStatusBarStyle.UIStatusBarStyleLightContent);
            }

            StatusBarManager.Show(value);
        }
    }

    protected override void Awake()
    {
        _rectTransform = transform as RectTransform;
        OnRectTransformDimensionsChange();
    }

    protected override void OnRectTransformDimensionsChange()
    {
    }

    /// <summary>
    /// Example: 0 while enabled hides the bar, 20 while disabled shows it, and 20 while enabled
    /// does nothing, so StatusBarManager is only called when the state flips.
    /// </summary>
    protected virtual void CheckAndToggleStatusBar(int ySizeDelta)
    {
        if (ySizeDelta == 0)
        {
            if (this.IsStatusBarEnabled)
            {
                this.IsStatusBarEnabled = false;
            }
        }
        else if (!this.IsStatusBarEnabled)
        {
            this.IsStatusBarEnabled = true;
        }
    }
}
