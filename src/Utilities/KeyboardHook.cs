using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DesktopManager.Utilities
{
    /// <summary>
    /// Registers system-wide hotkeys for a hidden window of its own and reports their presses.
    /// </summary>
    public class KeyboardHook : IDisposable
    {
        private const int k_WmHotKey = 0x0312;

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private HotKeyWindow m_Window;
        private int m_CurrentId;

        /// <summary>
        /// Raised when a registered hotkey is pressed.
        /// </summary>
        public event EventHandler<KeyPressedEventArgs> KeyPressed;

        /// <summary>
        /// Creates the hidden window that receives the hotkeys.
        /// </summary>
        public KeyboardHook()
        {
            m_Window = new HotKeyWindow(this);
        }

        /// <summary>
        /// Registers the key with the modifiers; throws when the system refuses it, for example when
        /// another program holds it.
        /// </summary>
        public void RegisterHotKey(CustomModifierKeys i_Modifier, Keys i_Key)
        {
            m_CurrentId++;
            if (!RegisterHotKey(m_Window.Handle, m_CurrentId, (uint)i_Modifier, (uint)i_Key))
            {
                throw new InvalidOperationException("Couldn't register the hot key " + i_Modifier + "+" + i_Key + ".");
            }
        }

        /// <summary>
        /// Releases the registered hotkeys.
        /// </summary>
        public void Dispose()
        {
            for (int id = m_CurrentId; id > 0; id--)
            {
                UnregisterHotKey(m_Window.Handle, id);
            }

            m_CurrentId = 0;
        }

        private void onKeyPressed(IntPtr i_LParam)
        {
            if (KeyPressed != null)
            {
                // The low word holds the modifiers, the high word the virtual key.
                int keyData = i_LParam.ToInt32();
                KeyPressed(this, new KeyPressedEventArgs((CustomModifierKeys)(keyData & 0xFFFF), (Keys)((keyData >> 16) & 0xFFFF)));
            }
        }

        /// <summary>
        /// The hidden window that the hotkeys are registered for.
        /// </summary>
        private class HotKeyWindow : NativeWindow
        {
            private readonly KeyboardHook r_Hook;

            public HotKeyWindow(KeyboardHook i_Hook)
            {
                r_Hook = i_Hook;
                CreateHandle(new CreateParams() { Caption = string.Empty });
            }

            protected override void WndProc(ref Message m)
            {
                base.WndProc(ref m);
                if (m.Msg == k_WmHotKey)
                {
                    r_Hook.onKeyPressed(m.LParam);
                }
            }
        }
    }
}
