/*
 * Demonstrates two equivalent ways to tween a transform: the DOMove shortcut and a generic
 * getter/setter tween. Each moves by (-2, 2, 0) from its start and back, forever.
 */
using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    void Start()
    {
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
        cubeA.DOMove(new Vector3(-2, 2, 0), 1f).SetRelative().SetLoops(-1, LoopType.Yoyo);

        DOTween.To(
            () => cubeB.position,
            (x) => cubeB.position = x,
            new Vector3(-2, 2, 0),
            1f
            ).SetRelative().SetLoops(-1, LoopType.Yoyo);
    }
}
