/*
 * Re-parents a received TreeNode under a target node. It detaches the node from its current
 * parent, appends it to the target's children, and expands the target so the moved node is
 * visible.
 */
using System.Windows.Forms;
using DesktopManager.Tree.MenuTags;
using DesktopManager.Tree.Nodes.Interfaces;

namespace DesktopManager.Tree.Nodes.InterfaceImp
{
    public class TreeNodeReciever : IReceiver
    {
        TreeNode m_RecieverNode;

        public TreeNode RecieverNode
        {
            get
            {
                return m_RecieverNode;
            }

            set
            {
                m_RecieverNode = value;
            }
        }

        public TreeNodeReciever(TreeNode i_RecieverNode)
        {
            m_RecieverNode = i_RecieverNode;
        }

        /// <summary>
        /// Leaves the target null, so RecieverNode must be set before Receive is called.
        /// </summary>
        public TreeNodeReciever() : this(null)
        {
           
        }

        /// <summary>
        /// Any object that is not a TreeNode is ignored. Remove must come first, because WinForms
        /// throws ArgumentException when adding a node that still belongs to a tree.
        /// </summary>
        public virtual void Receive(object i_RecievedNode)
        {
            TreeNode nodeRecieved = i_RecievedNode as TreeNode;

            if(nodeRecieved != null)
            {
                nodeRecieved.Remove();
                m_RecieverNode.Nodes.Add(nodeRecieved);
                m_RecieverNode.Expand();
            }
        }
    }
}
