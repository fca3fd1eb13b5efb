using System;
using System.Drawing;

namespace DesktopManager.BL
{
    /// <summary>
    /// Represent a generic Window
    /// </summary>
    public interface IWindow
    {
        /// <summary>
        /// Handle of the window
        /// </summary>
        IntPtr Handle
        {
            // Native window handle; it is what the IOsApiProvider calls take to act on this
            // window.
            get;
        }
        /// <summary>
        /// Class of the window
        /// </summary>
        string Class
        {
            get;
        }
        /// <summary>
        /// Title of the window
        /// </summary>
        string Title
        {
            get;
        }
        /// <summary>
        /// Icon of the window
        /// </summary>
        Image Icon
        {
            // May be null; node data items then supply no image for the window.
            get;
        }
        /// <summary>
        /// The window process id
        /// </summary>
        UInt32 ParentProcessId
        {
            // Unsigned to match the process id type used by the operating system.
            get;
        }
      
    }
}
