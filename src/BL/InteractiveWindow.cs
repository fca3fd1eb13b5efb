/*
 * Wraps an IWindow and keeps its own record of whether the window is shown or hidden. Show, Hide
 * and BringUp pass the window handle to an OS API provider and then update State. Each real change
 * of State raises WindowStateChangedEvent. Class, Handle, Icon, ParentProcessId and Title are read
 * straight from the wrapped window. State reflects only the calls made through this object, not
 * the window's actual visibility.
 */
using DesktopManager.BL.Interfaces;
using DesktopManager.BL.Window;
using System;

namespace DesktopManager.BL
{
    public class InteractiveWindow : IWindow, IDisposable, IInteractiveWindow
    {
        protected IWindow m_Window;
        private eWindowDisplayState m_State;
        protected IOsApiProvider m_OsApiProvider = WindowsApiProvider.Create();

        public InteractiveWindow(IWindow i_Window)
        {
            m_Window = i_Window;
            // Assigned through the property, so a change from the enum's default value raises the
            // event, although no handler can be subscribed yet inside the constructor.
            State = eWindowDisplayState.Shown;
        }

        public void Hide()
        {
            m_OsApiProvider.HideWindow(m_Window.Handle);
            State = eWindowDisplayState.Hidden;
        }

        public void Show()
        {
            m_OsApiProvider.ShowWindow(m_Window.Handle);
            State = eWindowDisplayState.Shown;
        }

        public void BringUp()
        {
            m_OsApiProvider.BringUpWindow(m_Window.Handle);
            State = eWindowDisplayState.Shown;
        }

        public bool IsAlive()
        {
            return m_OsApiProvider.IsWindowAlive(m_Window.Handle);
        }

        /// <summary>
        /// Uses the tracked state rather than asking the OS: Shown leads to Hide, and every other
        /// state leads to Show.
        /// </summary>
        public void Toggle()
        {
            switch (m_State)
            {
                case eWindowDisplayState.Shown:
                    {
                        Hide();
                        break;
                    }
                
                default:
                    {
                        Show();
                        break;
                    }
            }
        }

        /// <summary>
        /// Shows the window again before releasing it, so disposing the wrapper never leaves a
        /// window hidden that it hid. The wrapped window is disposed only if it implements
        /// IDisposable.
        /// </summary>
        public void Dispose()
        {
            Show();
            if(m_Window is IDisposable)
            {
                (m_Window as IDisposable).Dispose();
            }
            GC.SuppressFinalize(this);
        }

        public string Class
        {
            get { return m_Window.Class; }   
        }

        public IntPtr Handle
        {
            get { return m_Window.Handle; }  
        }

        public System.Drawing.Image Icon
        {
            get { return m_Window.Icon; }
        }

        public uint ParentProcessId
        {
            get { return m_Window.ParentProcessId; }
        }

        public string Title
        {
            get { return m_Window.Title; }
        }

        public eWindowDisplayState State
        {
            get
            {
                return m_State;
            }
            set
            {
                // The new value is stored before handlers run, so a handler that reads State sees
                // it. Setting the same value raises nothing: calling Hide twice raises the event
                // once.
                eWindowDisplayState oldState = m_State;
                m_State = value;
                if(oldState != value)
                {
                    OnWindowStateChanged();
                }
            }
        }

        public event EventHandler<EventArgsWindowStateChanged> WindowStateChangedEvent;
       

        protected void OnWindowStateChanged()
        {
            if(WindowStateChangedEvent != null)
            {
                WindowStateChangedEvent(this, new EventArgsWindowStateChanged(State));
            }
        }
    }
}
