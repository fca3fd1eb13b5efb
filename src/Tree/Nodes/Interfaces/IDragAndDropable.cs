using System;

namespace DesktopManager.Tree.Nodes.Interfaces
{
    /// <summary>
    /// A node which is draggable
    /// </summary>
    public interface IDragAndDropable
    {
        event EventHandler ItemDropped;
        /// <summary>
        /// Raises ItemDropped after a drag and drop onto this node finishes.
        /// </summary>
        void OnDropped();
    }

}
