using UnityEngine;

/// <summary>
/// One card of ScrollRecyclerController's five-card carousel; the controller hands each card the
/// data index it shows as the previous, current or next card.
/// </summary>
public abstract class RecyclerElement : MonoBehaviour
{
    [HideInInspector] public ScrollRecyclerController scrollRecyclerController;

    public RectTransform rect => (RectTransform)transform;

    public abstract void PreInitialize(int index);

    public abstract void Initialize(int index);

    public abstract void PostInitialize(int index);
}
