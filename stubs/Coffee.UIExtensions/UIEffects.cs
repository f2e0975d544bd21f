// Stand-in for Coffee.UIExtensions (UIEffect package): effect components that hold their settings;
// nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UIExtensions
{
    public class UIEffect : BaseMeshEffect { }
    public class UIShadow : BaseMeshEffect { }

    public class UIGradient : BaseMeshEffect
    {
        public Color color1 { get; set; } = Color.white;
        public Color color2 { get; set; } = Color.white;
        public Color color3 { get; set; } = Color.white;
        public Color color4 { get; set; } = Color.white;
    }

    // A shine sweep: play keeps it looping, Play() runs it once; nothing is drawn.
    public class UIShiny : BaseMeshEffect
    {
        public bool play { get; set; }
        public void Play() { }
    }
}
