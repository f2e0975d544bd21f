// Stand-in for DOTween's shortcut extension methods on Unity's Transform and other engine components.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => Lerp.Make(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => DOScale(t, new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) => Lerp.Make(t, () => t.localScale.x, v => { var s = t.localScale; s.x = v; t.localScale = s; }, endValue, duration);
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) => Lerp.Make(t, () => t.localScale.y, v => { var s = t.localScale; s.y = v; t.localScale = s; }, endValue, duration);

        /// <summary>
        /// The snapping argument is ignored here and in the other move and punch shortcuts, so
        /// values are never rounded; in DOTween, true snaps them to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => Lerp.Make(t, () => t.position, v => t.position = v, endValue, duration);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) => Lerp.Make(t, () => t.position.x, v => { var p = t.position; p.x = v; t.position = p; }, endValue, duration);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) => Lerp.Make(t, () => t.position.y, v => { var p = t.position; p.y = v; t.position = p; }, endValue, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => Lerp.Make(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) => Lerp.Make(t, () => t.localPosition.x, v => { var p = t.localPosition; p.x = v; t.localPosition = p; }, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) => Lerp.Make(t, () => t.localPosition.y, v => { var p = t.localPosition; p.y = v; t.localPosition = p; }, endValue, duration);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) => Lerp.Rotate(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) => Lerp.Rotate(t, () => t.localRotation.eulerAngles, v => t.localRotation = Quaternion.Euler(v), endValue, duration);

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) => Lerp.Punch(t, () => t.localScale, v => t.localScale = v, punch, duration, vibrato, elasticity);
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) => Lerp.Punch(t, () => t.localPosition, v => t.localPosition = v, punch, duration, vibrato, elasticity);
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) => Lerp.Punch(t, () => t.localRotation.eulerAngles, v => t.localRotation = Quaternion.Euler(v), punch, duration, vibrato, elasticity);

        /// <summary>Kills the tweens whose target is this component; answers how many.</summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);
    }
}

namespace DG.Tweening
{
    // Stand-in for DOTween's sprite module.
    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) => Lerp.Fade(target, () => target.color, c => target.color = c, endValue, duration);
    }
}
