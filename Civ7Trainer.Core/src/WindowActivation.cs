/*
 * Shows the window, restores it only if minimized, then activates it.
 */
namespace Civ7Trainer.Core;

public static class WindowActivation
{
    public static void Activate(bool isMinimized, Action show, Action restore, Action activate)
    {
        show();
        if (isMinimized) restore();
        activate();
    }
}
