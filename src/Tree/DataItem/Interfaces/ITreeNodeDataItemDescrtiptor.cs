using DesktopManager.Tree.Nodes.Interfaces;

namespace DesktopManager.Tree.DataItem.Interfaces
{
    /// <summary>
    /// Represent the logical node in custom tree. 
    /// implements this interface to add custom logic
    /// of tree node in searchable tree
    /// see WindowsTreeManager 
    /// </summary>
    public interface ITreeNodeDataItemDescrtiptor : IImageRepresentable 
    {
        string Title { get; }
        /// <summary>
        /// The node's category path, used to place it in the tree; may be null.
        /// </summary>
        string TreePath { get; }
        /// <summary>
        /// Kept as object so the tree can hold any payload, not only windows.
        /// </summary>
        object DataItem { get; }
    }
}
