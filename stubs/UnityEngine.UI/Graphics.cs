// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text, Shadow, Outline):
// components that hold their state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public int fillOrigin { get; set; }
        public float pixelsPerUnitMultiplier { get; set; } = 1f;
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public abstract class BaseMeshEffect : UIBehaviour { }
    /// <summary>
    /// Shadow here holds no effect settings and so does Outline, unlike Unity's Shadow, which has
    /// effectColor, effectDistance and useGraphicAlpha.
    /// </summary>
    public class Shadow : BaseMeshEffect { }
    public class Outline : Shadow { }
}
