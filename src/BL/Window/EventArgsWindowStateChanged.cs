/*
 * Carries the display state of a window at the moment a state-change event was raised, fixed at
 * construction.
 */
using System;


namespace DesktopManager.BL.Window
{
    public class EventArgsWindowStateChanged : EventArgs
    {
        private readonly eWindowDisplayState r_State;

        public eWindowDisplayState State
        {
            get { return r_State; }
        }

        public EventArgsWindowStateChanged(eWindowDisplayState i_State)
        {
            r_State = i_State;
        }
    }
}
