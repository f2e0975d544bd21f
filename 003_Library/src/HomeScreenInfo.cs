/*
 * Before hiding, clears the UI controller's isHomeScreenFtue3Shown flag, if a controller exists.
 */
using WellaLor;

public class HomeScreenInfo : PopupScreen
{
    public override void DoBeforeHide()
    {
        if(UIController.instance != null)
        {
            UIController.instance.isHomeScreenFtue3Shown = false;
        }
    }
}
