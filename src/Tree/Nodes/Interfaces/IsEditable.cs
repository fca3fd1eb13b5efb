namespace DesktopManager.Tree.Nodes.Interfaces
{
    /// <summary>
    /// Represent an editable node
    /// </summary>
    public interface IsEditable
    {
        /// <summary>
        /// When false the tree view should refuse label editing on this node.
        /// </summary>
        bool IsLableEditable { get; }
    }
}
