/*
 * Shows a countdown popup that displays 3, 2, 1 while a circle drains, then fades its background,
 * moves and scales the circle toward a target, and fades out. Initialize stores that target from
 * the first two parameters. PostShow then builds two DOTween sequences that play side by side, one
 * stepping the digits and one animating the circle. As the final fade starts, the parent
 * SpellTestGameScreen is told the intro timer closed, and the popup hides itself when the circle
 * sequence completes.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;

public class SpellTestTimerPopup : PopupScreen
{
    /// <summary>
    /// Target anchored position and scale for the circle; both stay (1,1) unless Initialize
    /// receives matching Vector3 parameters.
    /// </summary>
    private Vector2 _endPos = Vector2.one;
    private Vector2 _endSize = Vector2.one;


    [SerializeField] private WELREREN.WELRERENText counterText;
    [SerializeField] private WELREREN.WELRERENImage circleFill;
    [SerializeField] private RectTransform circleContainer;
    [SerializeField] private CanvasGroup popupCanvasGroup;
    [SerializeField] private WELREREN.WELRERENImage background;

    private const float POPUP_ANIMATION_DURATION = 3;

    public override BaseScreen Initialize(params object[] parameters)
    {
        counterText.text = POPUP_ANIMATION_DURATION.ToString();
        // Needs at least two parameters, and each one is used only if it is a Vector3, so a wrong
        // type leaves that default in place.
        if (parameters is { Length: > 1 })
        {
            if (parameters[0] is Vector3 pos)
            {
                _endPos = new Vector2(pos.x, pos.y);
            }

            if (parameters[1] is Vector3 size)
            {
                _endSize = new Vector2(size.x, size.y);
            }
        }

        return base.Initialize(parameters);
    }
    public override void PostShow()
    {
        var sequence = DOTween.Sequence();

        // One step per second of the countdown; each step is a one-second fade to full alpha that
        // serves as a timer, and the last step (counterTextInt 0) leaves the 1 showing.
        for (var counter = (int)POPUP_ANIMATION_DURATION; counter > 0; counter--)
        {
            // Copied into a local on each pass so every OnComplete callback keeps its own value:
            // 2, then 1, then 0.
            var counterTextInt = counter - 1;
            sequence.Append(counterText.DOFade(1, 1)
                .OnComplete((() =>
                {
                    if (counterTextInt > 0)
                    {
                        counterText.text = counterTextInt.ToString();
                    }
                }))
            );
        }

        var sequenceB = DOTween.Sequence();
        sequenceB
            .Append(circleFill.DOFillAmount(0, 3f)).SetEase(Ease.Linear)
            .Append(background.DOFade(0, 0.5f))
            .Append(circleContainer.DOAnchorPos(_endPos, 0.5f, false).OnPlay(() =>
            {
                // Scaling starts together with the move, while the container fade waits one second
                // and so overlaps the next step.
                circleContainer.DOScale(_endSize, 0.5f).SetEase(Ease.Linear);
                circleContainer.GetComponent<CanvasGroup>().DOFade(0, 0.5f).SetDelay(1);
            }))
            .Append(popupCanvasGroup.DOFade(0, 0.5f).SetDelay(0.5f).OnPlay((() =>
            {
                // Fires as the popup fade begins, not when it ends; a parent of any other type
                // gets no call.
                var screen = ParentScreen as SpellTestGameScreen;
                screen?.OnIntroTimerClosed();
            })))
            .OnComplete(() =>
            {
                CheckHide();
            });


        sequence.Play();
        sequenceB.Play();
    }
    public override void HardwareBackButtonPressed()
    { }
}
