// Stand-in for two UnityEngine types that the UI layout stand-ins need (written on issue 4; they
// belong with the engine stand-in and move there when it has them): TextAnchor and RectOffset.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperRight }

    public class RectOffset
    {
        public int bottom { get; set; }
    }
}
