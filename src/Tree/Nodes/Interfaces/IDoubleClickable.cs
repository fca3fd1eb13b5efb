using System;
namespace DesktopManager.Tree.Nodes.Interfaces
{
    /// <summary>
    /// Represents a node which is double  clickable
    /// </summary>
    public interface IDoubleClickable
    {
        event EventHandler ItemDoubleClicked;
        /// <summary>
        /// Raises ItemDoubleClicked; called by the tree when the node is double-clicked.
        /// </summary>
        void OnItemDoubleClicked();
    }

}
