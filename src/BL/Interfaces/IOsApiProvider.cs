/*
 * Declares the operating-system window operations the program uses, each addressed by a window
 * handle: reading a window's title, icon, class name, visibility and liveness, listing windows as
 * IWindow, hiding, showing or raising one, and reading or changing its placement and size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DesktopManager.BL.Interfaces
{
    /// <summary>
    /// Represents an interface for handling windows
    /// </summary>
    public interface IOsApiProvider
    {
        string GetWindowTitle(IntPtr i_WindowHandle);
        Icon GetWindowIcon(IntPtr i_WindowHandle);
        string GetWindowClassName(IntPtr i_WindowHandle);
        bool IsWinVisible(IntPtr i_WindowHandle);
        bool IsWindowAlive(IntPtr i_WindowHandle);
        List<IWindow> GetWindows();
        void HideWindow(IntPtr i_WindowHandle);
        void ShowWindow(IntPtr i_WindowHandle);
        void BringUpWindow(IntPtr i_WindowHandle);
        /// <summary>
        /// Fills the caller's struct through ref and returns nothing.
        /// </summary>
        void GetPlacement(IntPtr hWnd, ref WindowsApiProvider.WINDOWPLACEMENT lpwndpl);
        bool MyMoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
        bool SetPlacement(IntPtr hWnd, ref WindowsApiProvider.WINDOWPLACEMENT lpwndpl);
        void GetRect(IntPtr hWnd, ref WindowsApiProvider.RECT lpRect);
    }
}
