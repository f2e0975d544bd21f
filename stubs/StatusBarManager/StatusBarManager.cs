// Stand-in for the iOS status bar plugin (StatusBarManager): holds the asked state; a desktop player
// has no status bar to show.
public static class StatusBarManager
{
    public enum UIStatusBarAnimation { UIStatusBarAnimationSlide }
    public enum UIStatusBarStyle { UIStatusBarStyleLightContent }

    public static UIStatusBarAnimation Animation { get; private set; }
    public static UIStatusBarStyle Style { get; private set; }
    public static bool Shown { get; private set; }

    public static void BarAnim(UIStatusBarAnimation animation) => Animation = animation;
    public static void BarStyle(UIStatusBarStyle style) => Style = style;
    public static void Show(bool show) => Shown = show;
}
