// Stand-in for UnityEngine.RectOffset, which the UI layout stand-ins need (written on issue 4; it
// belongs with the engine stand-in and moves there when it has it).
namespace UnityEngine
{
    public class RectOffset
    {
        public int bottom { get; set; }
    }
}
