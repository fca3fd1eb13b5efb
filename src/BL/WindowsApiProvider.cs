/*
 * Wraps user32 calls behind IOsApiProvider, so the rest of the program works with window handles
 * only. GetWindows hands EnumWindows a callback that reads each top-level window's title first. It
 * keeps the window only when it is visible and titled, then adds its class name, owning process id
 * and icon as a ProcessWindow. The other methods act on one handle each: hide, show, bring to
 * front, test whether it still exists, and read or write its placement and rectangle. The structs
 * go by reference so the native call fills the caller's copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using DesktopManager.BL.Interfaces;
using DesktopManager.BL.Process;

namespace DesktopManager.BL
{
    /// <summary>
    /// Handles the windows through the Windows user32 API.
    /// </summary>
    public class WindowsApiProvider : IOsApiProvider
    {
        /// <summary>
        /// Buffer size for GetClassName; a longer class name comes back cut to 255 characters plus
        /// the terminator.
        /// </summary>
        private const int k_ClassNameLength = 256;
        private const int k_SwHide = 0;
        private const int k_SwShow = 5;
        /// <summary>
        /// The message and argument that ask a window for its large icon, and the class-data index
        /// of the class icon that GetWindowIcon falls back to.
        /// </summary>
        private const uint k_WmGetIcon = 0x007F;
        private const int k_IconBig = 1;
        private const int k_GclHIcon = -14;

        /// <summary>
        /// Win32 WINDOWPLACEMENT: the show state and the normal position of a window.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            /// <summary>
            /// Must hold the struct's size, as Marshal.SizeOf gives it, before GetWindowPlacement
            /// fills the rest.
            /// </summary>
            public int length;
            public int flags;
            public int showCmd;
            public Point ptMinPosition;
            public Point ptMaxPosition;
            /// <summary>
            /// The restored position, kept even while the window is maximized or minimized.
            /// </summary>
            public RECT rcNormalPosition;
        }

        /// <summary>
        /// Win32 RECT: the edges of a rectangle, in pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// Screen coordinates as GetWindowRect reports them; the width is Right minus Left.
            /// </summary>
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Called once per top-level window; returning false stops the enumeration.
        /// </summary>
        private delegate bool EnumWindowsProc(IntPtr i_WindowHandle, IntPtr i_Param);

        /// <summary>
        /// Runs the callback for each window before it returns, so a list the callback fills is
        /// complete afterwards.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc i_EnumFunc, IntPtr i_Param);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetWindowText(IntPtr i_WindowHandle, StringBuilder i_Text, int i_MaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetWindowTextLength(IntPtr i_WindowHandle);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetClassName(IntPtr i_WindowHandle, StringBuilder i_ClassName, int i_MaxCount);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr i_WindowHandle);

        [DllImport("user32.dll")]
        private static extern bool IsWindow(IntPtr i_WindowHandle);

        /// <summary>
        /// Imported under another name so the public ShowWindow method below can use that name.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindowNative(IntPtr i_WindowHandle, int i_CmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr i_WindowHandle);

        /// <summary>
        /// Returns the thread id; the process id comes through the out argument.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr i_WindowHandle, out uint o_ProcessId);

        /// <summary>
        /// Waits for the target window's thread to handle the message before it returns.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr i_WindowHandle, uint i_Message, IntPtr i_WParam, IntPtr i_LParam);

        [DllImport("user32.dll")]
        private static extern uint GetClassLong(IntPtr i_WindowHandle, int i_Index);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        /// <summary>
        /// Creates a provider over user32.
        /// </summary>
        public static WindowsApiProvider Create()
        {
            return new WindowsApiProvider();
        }

        public string GetWindowTitle(IntPtr i_WindowHandle)
        {
            // One more than the title length leaves room for the terminator; an untitled window
            // gives capacity 1 and an empty string.
            StringBuilder title = new StringBuilder(GetWindowTextLength(i_WindowHandle) + 1);
            GetWindowText(i_WindowHandle, title, title.Capacity);
            return title.ToString();
        }

        /// <summary>
        /// The window's own icon, else its class icon; null when it has neither.
        /// </summary>
        public Icon GetWindowIcon(IntPtr i_WindowHandle)
        {
            // Zero means the window has no large icon of its own.
            IntPtr iconHandle = SendMessage(i_WindowHandle, k_WmGetIcon, new IntPtr(k_IconBig), IntPtr.Zero);
            if (iconHandle == IntPtr.Zero)
            {
                iconHandle = new IntPtr(GetClassLong(i_WindowHandle, k_GclHIcon));
            }

            // Returning null lets callers skip the bitmap conversion, as GetWindows does.
            return iconHandle == IntPtr.Zero ? null : Icon.FromHandle(iconHandle);
        }

        public string GetWindowClassName(IntPtr i_WindowHandle)
        {
            StringBuilder className = new StringBuilder(k_ClassNameLength);
            GetClassName(i_WindowHandle, className, className.Capacity);
            return className.ToString();
        }

        public bool IsWinVisible(IntPtr i_WindowHandle)
        {
            return IsWindowVisible(i_WindowHandle);
        }

        public bool IsWindowAlive(IntPtr i_WindowHandle)
        {
            return IsWindow(i_WindowHandle);
        }

        /// <summary>
        /// The visible top-level windows that have a title, topmost first.
        /// </summary>
        public List<IWindow> GetWindows()
        {
            List<IWindow> windows = new List<IWindow>();
            EnumWindows((IntPtr i_WindowHandle, IntPtr i_Param) =>
            {
                // The title is read for every enumerated window, hidden ones included, since the
                // filter below needs it.
                string title = GetWindowTitle(i_WindowHandle);
                if (IsWinVisible(i_WindowHandle) && !string.IsNullOrEmpty(title))
                {
                    uint processId;
                    GetWindowThreadProcessId(i_WindowHandle, out processId);
                    Icon icon = GetWindowIcon(i_WindowHandle);
                    // The icon becomes a Bitmap because ProcessWindow stores an Image; a missing
                    // icon stays null.
                    windows.Add(new ProcessWindow(i_WindowHandle, GetWindowClassName(i_WindowHandle), title, icon == null ? null : icon.ToBitmap(), processId));
                }

                // Always continue, so every top-level window is examined.
                return true;
            }, IntPtr.Zero);

            return windows;
        }

        public void HideWindow(IntPtr i_WindowHandle)
        {
            ShowWindowNative(i_WindowHandle, k_SwHide);
        }

        public void ShowWindow(IntPtr i_WindowHandle)
        {
            ShowWindowNative(i_WindowHandle, k_SwShow);
        }

        public void BringUpWindow(IntPtr i_WindowHandle)
        {
            SetForegroundWindow(i_WindowHandle);
        }

        /// <summary>
        /// The caller sets lpwndpl.length first; ScreenUtility does so with Marshal.SizeOf.
        /// </summary>
        public void GetPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl)
        {
            GetWindowPlacement(hWnd, ref lpwndpl);
        }

        /// <summary>
        /// Moves and resizes in screen coordinates; bRepaint asks for a redraw after the move.
        /// </summary>
        public bool MyMoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint)
        {
            return MoveWindow(hWnd, X, Y, nWidth, nHeight, bRepaint);
        }

        public bool SetPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl)
        {
            return SetWindowPlacement(hWnd, ref lpwndpl);
        }

        public void GetRect(IntPtr hWnd, ref RECT lpRect)
        {
            GetWindowRect(hWnd, ref lpRect);
        }
    }
}
