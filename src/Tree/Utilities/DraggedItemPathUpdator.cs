/*
 * Walks a subtree depth first and calls OnDropped on every drag-and-dropable node, children before
 * their parent, so a node reacts only after all its descendants have.
 */
using System.Windows.Forms;
using DesktopManager.Tree.Nodes.Interfaces;

namespace DesktopManager.Tree.Utilities
{
    public class DraggedItemPathUpdator
    {
        public DraggedItemPathUpdator()
        {
        }

        public void UpdateChildrenPath(TreeNode i_ParentNode)
        {
            foreach (TreeNode currentNode in i_ParentNode.Nodes)
            {
                UpdateChildrenPath(currentNode);
            }

            if (i_ParentNode is IDragAndDropable)
            {
               (i_ParentNode as IDragAndDropable).OnDropped();
            }
        }
    }
}
