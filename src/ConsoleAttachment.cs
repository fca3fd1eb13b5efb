/*
 * Declares P/Invoke bindings to the kernel32 functions that create and release a console for the
 * process.
 */
using System.Runtime.InteropServices;

namespace DesktopManager
{
    public class ConsoleAttachment
    {
        [DllImport("kernel32.dll")]
        public static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        public static extern bool FreeConsole();
    }
}
