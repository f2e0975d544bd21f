// Stand-in for DOTween's UI module (DOTweenModuleUI): tweens of CanvasGroup, RectTransform and the UI components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) => Lerp.Make(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        public static Tweener DOFade(this Graphic target, float endValue, float duration) => Lerp.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) => Lerp.Make(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOFillAmount(this Image target, float endValue, float duration) => Lerp.Make(target, () => target.fillAmount, v => target.fillAmount = v, Math.Clamp(endValue, 0f, 1f), duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Lerp.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), endValue, duration);
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Lerp.Make(target, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(Snap(v, snapping), target.anchoredPosition.y), endValue, duration);
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Lerp.Make(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Snap(v, snapping)), endValue, duration);
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Lerp.Make(target, () => target.sizeDelta, v => target.sizeDelta = Snap(v, snapping), endValue, duration);
        public static Tweener DOPivot(this RectTransform target, Vector2 endValue, float duration) => Lerp.Make(target, () => target.pivot, v => target.pivot = v, endValue, duration);
        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Lerp.Make(target, () => target.anchorMin, v => target.anchorMin = Snap(v, snapping), endValue, duration);
        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Lerp.Make(target, () => target.anchorMax, v => target.anchorMax = Snap(v, snapping), endValue, duration);

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false) =>
            Lerp.Make(target, () => target.horizontalNormalizedPosition, v => target.horizontalNormalizedPosition = Snap(v, snapping), endValue, duration);
        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false) =>
            Lerp.Make(target, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = Snap(v, snapping), endValue, duration);
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false) =>
            Lerp.Make(target, () => target.value, v => target.value = Snap(v, snapping), endValue, duration);
        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false) =>
            Lerp.Make(target, () => new Vector2(target.preferredWidth, target.preferredHeight),
                v => { v = Snap(v, snapping); target.preferredWidth = v.x; target.preferredHeight = v.y; }, endValue, duration);

        static float Snap(float v, bool snapping) => snapping ? MathF.Round(v) : v;
        static Vector2 Snap(Vector2 v, bool snapping) => snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v;
    }
}
