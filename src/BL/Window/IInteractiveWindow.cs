using System;

namespace DesktopManager.BL.Window
{
    /// <summary>
    /// Represent a window control that can be controll (e.g hide/show it)
    /// </summary>
    public interface IInteractiveWindow
    {
        /// <summary>
        /// Hides the window
        /// </summary>
        void Hide();
        /// <summary>
        /// Shows the window
        /// </summary>
        void Show();
        /// <summary>
        /// Toggle state of the window
        /// </summary>
        void Toggle();
        /// <summary>
        /// Check if the window control is still alive
        /// </summary>
        bool IsAlive();
        /// <summary>
        /// Listeners receive state changes through WindowStateChangedEvent.
        /// </summary>
        eWindowDisplayState State { set; get; }
        event EventHandler<EventArgsWindowStateChanged> WindowStateChangedEvent;
    }
}
