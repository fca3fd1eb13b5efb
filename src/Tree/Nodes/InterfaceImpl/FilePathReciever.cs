/*
 * Accepts a received object only when it is a string, and appends it to the standby file path list
 * of the given root node. Any other object is ignored, and duplicates are added again.
 */
using DesktopManager.Tree.Nodes.Interfaces;

namespace DesktopManager.Tree.Nodes.InterfaceImpl
{
    public class FilePathReciever : IReceiver
    {
        private RootNode m_TreeNode;

        public FilePathReciever(RootNode i_TreeNode)
        {
            m_TreeNode = i_TreeNode;
        }
        public void Receive(object i_RecievedNode)
        {
            string filePath = i_RecievedNode as string;
            if(filePath != null)
            {
                m_TreeNode.ListStandByFilePaths.Add(filePath);
            }
        }
    }
}
