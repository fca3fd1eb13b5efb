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
            Application.Run(new DesktopManagerWithTree());
        }
    }
}
