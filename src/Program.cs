using System;
using System.Windows.Forms;

namespace DesktopManager
{
    /// <summary>
    /// Starts the tray program.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            DesktopManagerWithTree desktopManager = new DesktopManagerWithTree();
            // The first scan makes the form's handle whenever it finds a window. Made here in every
            // case, since Mono, with no window manager, stalls when the handle is first made in
            // OnLoad, which maximizes the form and takes it off the taskbar.
            IntPtr handle = desktopManager.Handle;
            Application.Run(desktopManager);
        }
    }
}
