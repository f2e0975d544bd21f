// Stand-in for UnityEngine namespaces that the game's files name in using directives: each holds one
// Unity type (the ones the game calls carry their members).
namespace UnityEngine.Assertions { public static class Assert { } }
namespace UnityEngine.SocialPlatforms { public interface ILocalUser { } }
namespace UnityEngine.Serialization { [System.AttributeUsage(System.AttributeTargets.Field)] public class FormerlySerializedAsAttribute : System.Attribute { } }
namespace UnityEngine.Profiling { public static class Profiler { } }
namespace UnityEngine.Playables { public class PlayableDirector : Behaviour { } }
namespace UnityEngine.iOS { public static class Device { } }
namespace UnityEngine.UIElements { public class VisualElement { } }
namespace UnityEngine.CrashReportHandler
{
    public static class CrashReportHandler
    {
        public static void SetUserMetadata(string key, string value) => Debug.Log("CrashReportHandler metadata " + key + " = " + value);
    }
}
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour { public int sortingOrder { get; set; } }
}
namespace UnityEngine.PlayerLoop { public struct TimeUpdate { } }
