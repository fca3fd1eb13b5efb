using DesktopManager.Tree.DataItem.Interfaces;
using DesktopManager.Tree.DataItem.InterfaceImpl;
using DesktopManager.BL;
using System.Windows.Forms;

namespace DesktopManager.Tree.TreeManager
{
    /// <summary>
    /// Derived class of the windows tree mamager that can control custom "category tree"
    /// you can think of this class as the view in the MVC programing paradigm 
    /// </summary>
    public class CategoryTreeManager : WindowsTreeManager
    {
        /// <summary>
        /// this class cant add node on the root
        /// </summary>
        public override TreeNode GetRootNode()
        {
            // The category is the view's first node, however far the view is scrolled.
            return this.TreeView.Nodes[0];
        }
        /// <summary>
        /// this class cant add node on the root
        /// </summary>
        protected override void SetRootNode()
        {

        }
        
        /// <summary>
        /// Leaves TreeView unset; a tree view has to be supplied through the other constructor
        /// before the manager is used.
        /// </summary>
        public CategoryTreeManager()
        {
            
        }
        /// <summary>
        /// define CategoryTreeManager
        /// </summary>
        /// <param name="i_TreeView">Displayer</param>
        public CategoryTreeManager(TreeView i_TreeView) : base(i_TreeView)
        {

        }
    }
}
