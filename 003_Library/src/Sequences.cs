using DG.Tweening;
using UnityEngine;

public class Sequences : MonoBehaviour
{
    public Transform target;
    private void Start()
    {
        var mySequence = DOTween.Sequence();
        // Move and rotate play together for 1 s, then the Y scale plays for 1 s, making the
        // sequence 2 s long.
        mySequence.Append(target.DOMoveY(2, 1f));
        mySequence.Join(target.DORotate(new Vector3(0, 135, 0), 1f));
        mySequence.Append(target.DOScaleY(0.2f,1));

        // Duration is read after the other tweens are added, so this X move spans the full 2 s.
        mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative()); // This is like using Join but with the added benefit
                                                                                      // of being able to set an absolute insertion time,
                                                                                      // in seconds, for the tween to be played. For example
                                                                                      // Insert( 0, tween ); is exactly the same as Join( tween );
                                                                                      // but Insert( 3, tween ); would trigger this tween when
                                                                                      // this sequence has played 3 seconds.
        mySequence.SetLoops(4, LoopType.Yoyo);

    }
}
