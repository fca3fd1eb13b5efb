using System;
using System.Windows.Forms;

namespace DesktopManager.Tree.Utilities
{
    /// <summary>
    /// Keeps a tree view from expanding or collapsing a node on a double-click, so the double-click
    /// can serve another purpose.
    /// </summary>
    public class TreeDblClickPrevent
    {
        private DateTime m_LastMouseUp = DateTime.MinValue;

        /// <summary>
        /// Attaches to the tree view's mouse and expand/collapse events.
        /// </summary>
        public TreeDblClickPrevent(TreeView i_TreeView)
        {
            i_TreeView.MouseUp += treeView_MouseUp;
            i_TreeView.BeforeExpand += treeView_BeforeExpandOrCollapse;
            i_TreeView.BeforeCollapse += treeView_BeforeExpandOrCollapse;
        }

        private void treeView_MouseUp(object sender, MouseEventArgs e)
        {
            m_LastMouseUp = DateTime.Now;
        }

        /// <summary>
        /// A user's expand or collapse that comes within the double-click time of the last click is
        /// the second click of a double-click; expanding from code (Unknown) is left alone.
        /// </summary>
        private void treeView_BeforeExpandOrCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Action != TreeViewAction.Unknown && (DateTime.Now - m_LastMouseUp).TotalMilliseconds < SystemInformation.DoubleClickTime)
            {
                e.Cancel = true;
            }
        }
    }
}
