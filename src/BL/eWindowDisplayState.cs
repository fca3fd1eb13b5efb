/*
 * The two display states a window can be in: shown or hidden.
 */
namespace DesktopManager.BL
{
    public enum eWindowDisplayState
    {
        Shown, Hidden
    }
}
