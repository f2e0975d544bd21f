// Stand-in for UnityEngine.UI layout (LayoutElement, VerticalLayoutGroup, AspectRatioFitter,
// LayoutRebuilder, LayoutUtility) and the canvas raycaster: settings are held, no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get; set; }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class AspectRatioFitter : UIBehaviour { }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour { }

    public static class LayoutRebuilder
    {
        // No layout engine runs: sizes stay as set, so a rebuild has nothing to change.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public static class LayoutUtility
    {
        // A LayoutElement's preferred width wins; else the widest text on the object; else its rect width.
        public static float GetPreferredWidth(RectTransform rect)
        {
            var le = rect.GetComponent<LayoutElement>();
            if (le != null && le.enabled && !le.ignoreLayout && le.preferredWidth >= 0) return le.preferredWidth;
            var tmp = rect.GetComponent<TMPro.TMP_Text>();
            if (tmp != null) return tmp.preferredWidth;
            return rect.rect.width;
        }
    }
}
