/*
 * Maintains a dictionary of InteractiveWindow wrappers keyed by window handle. Each call to
 * GetWindows rescans: the OS provider lists the current windows, entries whose windows report not
 * alive are dropped, and any listed window whose handle is not yet a key is wrapped and added.
 * Existing wrappers are kept across scans, so their tracked State and event subscriptions survive.
 */
using DesktopManager.BL.Interfaces;
using DesktopManager.BL.Window;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DesktopManager.BL
{
    public class InteractiveWindowCollectionManager : IDisposable
    {
        private IOsApiProvider m_OsApiProvider = WindowsApiProvider.Create();
        private InteractiveWindowCollection m_ProcessCollection;

        public InteractiveWindowCollectionManager()
        {
            m_ProcessCollection = new InteractiveWindowCollection();
        }

        /// <summary>
        /// Has an event-handler signature so a scan can be triggered from an event source.
        /// </summary>
        private void scanCurrentWindows(object sender, EventArgs args)
        {
            performWindowsScan();    
        }

        public List<IInteractiveWindow> GetWindows()
        {
            performWindowsScan();
            // Returns a new list each time, but it holds the same wrapper instances as Items.
            return Items.Select(entry => entry.Value).ToList();
        }

        private void performWindowsScan()
        {
            List<IWindow> currentWindows = m_OsApiProvider.GetWindows();

            removeDeadProcessesWindows(currentWindows);
            updateProcessesWindowsList(currentWindows);
        }

        private void updateProcessesWindowsList(List<IWindow> i_Windows)
        {
            foreach (var windowCandidate in i_Windows)
            {
                tryAddNewProccess(windowCandidate);
            }
        }

        /// <summary>
        /// Dead entries are collected first and removed afterwards, because removing from a
        /// Dictionary while enumerating its Values throws InvalidOperationException.
        /// </summary>
        private void removeDeadProcessesWindows(List<IWindow> i_CurrentWindows)
        {
            List<IWindow> deadWindows = new List<IWindow>();
            
            foreach (IInteractiveWindow window in Items.Values)
            {
                bool isAlive = window.IsAlive();
                if (isAlive == false)
                {
                    deadWindows.Add(window as IWindow);
                }
            }

            foreach (IWindow window in deadWindows)
            {
                m_ProcessCollection.Items.Remove(window.Handle);
            }
        }

        private void tryAddNewProccess(IWindow i_WindowCandidate)
        {
            // Entries are keyed by handle, so a window already known keeps its first wrapper and
            // the candidate from this scan is discarded.
            if(m_ProcessCollection.Items.ContainsKey(i_WindowCandidate.Handle) == false)
            {
                m_ProcessCollection.Items.Add(i_WindowCandidate.Handle, new InteractiveWindow(i_WindowCandidate));

            }
        }

        /// <summary>
        /// Exposes the live dictionary, so callers can change the collection directly.
        /// </summary>
        public Dictionary<IntPtr, IInteractiveWindow> Items
        {
            get
            {
                return m_ProcessCollection.Items;
            }
        }

        public void Dispose()
        {
            m_ProcessCollection.Dispose();
        }
    }
}
