using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DesktopManager.BL;
using DesktopManager.BL.Interfaces;

namespace DesktopManager.Utilities
{
    /// <summary>
    /// Counts the screens and moves windows between them.
    /// </summary>
    public class ScreenUtility
    {
        private const int k_SwShowNormal = 1;

        private IOsApiProvider m_OsApiProvider = WindowsApiProvider.Create();

        /// <summary>
        /// The number of screens, the primary one included.
        /// </summary>
        public int GetNumOfScreens()
        {
            return Screen.AllScreens.Length;
        }

        /// <summary>
        /// Moves the window onto the screen at the given index, keeping its size and its offset from
        /// the top-left corner of its current screen. A maximized or minimized window is restored
        /// first, and so shown.
        /// </summary>
        public void MoveWindowToScreen(IntPtr i_WindowHandle, int i_ScreenNumber)
        {
            WindowsApiProvider.WINDOWPLACEMENT placement = new WindowsApiProvider.WINDOWPLACEMENT();
            placement.length = Marshal.SizeOf(placement);
            m_OsApiProvider.GetPlacement(i_WindowHandle, ref placement);
            placement.showCmd = k_SwShowNormal;
            m_OsApiProvider.SetPlacement(i_WindowHandle, ref placement);

            WindowsApiProvider.RECT rect = new WindowsApiProvider.RECT();
            m_OsApiProvider.GetRect(i_WindowHandle, ref rect);
            Rectangle windowBounds = Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
            Rectangle currentScreen = Screen.FromRectangle(windowBounds).Bounds;
            Rectangle targetScreen = Screen.AllScreens[i_ScreenNumber].Bounds;
            m_OsApiProvider.MyMoveWindow(i_WindowHandle, targetScreen.Left + windowBounds.Left - currentScreen.Left,
                                         targetScreen.Top + windowBounds.Top - currentScreen.Top, windowBounds.Width, windowBounds.Height, true);
        }
    }
}
