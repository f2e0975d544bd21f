// Stand-in for DOTween's DOTweenAnimation component. Its animation is set up in the editor, which this stand-in
// has no data of: its tween is an endless one-second loop that changes no value, played, paused and killed from code.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public Tween tween;

        void Awake()
        {
            tween = DOTween.Sequence().AppendInterval(1f).SetLoops(-1).SetAutoKill(false);
            tween.target = this;
        }

        public void DOPlay() => tween.Play();
        public void DOPause() { if (tween != null) tween.isPlaying = false; }
        public void DORestart() => tween?.Restart();
        public void DOKill() => tween.Kill();
    }
}
