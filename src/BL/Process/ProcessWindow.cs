using System;
using System.Drawing;

namespace DesktopManager.BL.Process
{
    /// <summary>
    /// A top-level window of the operating system, as it was read when the windows were listed.
    /// </summary>
    public class ProcessWindow : IWindow
    {
        private readonly IntPtr r_Handle;
        private readonly string r_Class;
        private readonly string r_Title;
        private readonly Image r_Icon;
        private readonly uint r_ParentProcessId;

        /// <summary>
        /// Holds the values read from the operating system.
        /// </summary>
        public ProcessWindow(IntPtr i_Handle, string i_Class, string i_Title, Image i_Icon, uint i_ParentProcessId)
        {
            r_Handle = i_Handle;
            r_Class = i_Class;
            r_Title = i_Title;
            r_Icon = i_Icon;
            r_ParentProcessId = i_ParentProcessId;
        }

        public IntPtr Handle
        {
            get { return r_Handle; }
        }

        public string Class
        {
            get { return r_Class; }
        }

        public string Title
        {
            get { return r_Title; }
        }

        public Image Icon
        {
            get { return r_Icon; }
        }

        public uint ParentProcessId
        {
            get { return r_ParentProcessId; }
        }
    }
}
