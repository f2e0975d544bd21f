// Stand-in for the CleverTap SDK (CleverTapSDK.CleverTap). The game only names the type in a using
// alias and calls nothing in it.
namespace CleverTapSDK
{
    public static class CleverTap { }
}
