/*
 * Maps each window handle to an InteractiveWindow built around that window, and hands out the
 * dictionary itself through Items so callers read and change it directly. Adding a window whose
 * handle is already present throws ArgumentException from Dictionary.Add. Dispose disposes each
 * wrapper that implements IDisposable but leaves the entries in the dictionary.
 */
using System;
using System.Collections.Generic;
using DesktopManager.BL.Window;

namespace DesktopManager.BL
{
    internal class InteractiveWindowCollection : IDisposable
    {
        private Dictionary<IntPtr, IInteractiveWindow> m_WindowCollection;

        public Dictionary<IntPtr, IInteractiveWindow> Items
        {
            get { return m_WindowCollection; }
        }

        public InteractiveWindowCollection()
        {
            m_WindowCollection = new Dictionary<IntPtr, IInteractiveWindow>();
        }

        public void AddNewProccess(IWindow i_Window)
        {
            m_WindowCollection.Add(i_Window.Handle, new InteractiveWindow(i_Window));
        }

        public void Dispose()
        {
            foreach (IInteractiveWindow currentInteractiveWindow in m_WindowCollection.Values)
            {
                if (currentInteractiveWindow is IDisposable)
                {
                    (currentInteractiveWindow as IDisposable).Dispose();
                }
            }
        }
    }
}
