using System;
using System.Windows.Forms;

namespace DesktopManager.Utilities
{
    /// <summary>
    /// The hotkey that was pressed.
    /// </summary>
    public class KeyPressedEventArgs : EventArgs
    {
        private readonly CustomModifierKeys r_Modifier;
        private readonly Keys r_Key;

        /// <summary>
        /// Creates the arguments for the pressed modifiers and key.
        /// </summary>
        public KeyPressedEventArgs(CustomModifierKeys i_Modifier, Keys i_Key)
        {
            r_Modifier = i_Modifier;
            r_Key = i_Key;
        }

        /// <summary>
        /// The modifier keys held with the key.
        /// </summary>
        public CustomModifierKeys Modifier
        {
            get { return r_Modifier; }
        }

        /// <summary>
        /// The key pressed.
        /// </summary>
        public Keys Key
        {
            get { return r_Key; }
        }
    }
}
