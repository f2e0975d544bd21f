// Stand-in for a UnityEngine type that the UI layout stand-ins need (written on issue 4; they
// belong with the engine stand-in and move there when it has them): RectOffset (TextAnchor came with issue 3).
namespace UnityEngine
{
    public class RectOffset
    {
        public int bottom { get; set; }
    }
}
