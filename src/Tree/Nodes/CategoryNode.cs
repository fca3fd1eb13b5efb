/*
 * A category in the tree: a RootNode subtype drawn green under the Category image key, with label
 * editing off by default. Deleting it moves its children up to its former parent and then raises
 * CategoryDeleted with that parent as sender, not the category. Only the deserialization
 * constructor subscribes a handler to that event, so a category built with the parameterless
 * constructor starts with none attached. Clone copies the show-windows and label-edit flags onto
 * the base clone.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace DesktopManager.Tree.Nodes
{
    [Serializable]
    public class CategoryNode : RootNode
    {
        public static readonly Color k_DefaultColor = Color.Green;
        public static readonly Color k_ActiveColor = Color.Blue;

        public CategoryNode()
        {
            InitProperties();
        }

        protected override void InitProperties()
        {
            base.InitProperties();
            Text = "New Category";
            m_IsLableEditable = false;
            Name = "New Category";
            ImageKey = "Category";
            ForeColor = k_DefaultColor;
        }

        protected CategoryNode(SerializationInfo i_Info, StreamingContext i_Context)
            : base(i_Info, i_Context)
        {
            this.CategoryDeleted += new EventHandler(newNode_CategoryDeleted);
        }

        protected override ContextMenuStrip GetContextMenu()
        {
            ContextMenuStrip menuStrip = base.GetContextMenu();
            return menuStrip;
        }
        
        private void deleteGroupEventHandler(object i_Sender, EventArgs e)
        {
            this.remove();
        }

        public event EventHandler CategoryDeleted;
        protected void OnCategoryDeleted(TreeNode i_NewParent)
        {
            if (CategoryDeleted != null)
            {
                CategoryDeleted(i_NewParent, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Children are copied to an array and detached first because Nodes shrinks as they are
        /// removed. Parent is read before Remove clears it. The children then rejoin that parent
        /// after its existing nodes.
        /// </summary>
        private void remove()
        {
            TreeNode[] childNodes = Nodes.Cast<TreeNode>().ToArray();
            TreeNode parent = Parent;
            foreach (TreeNode item in childNodes)
            {
                item.Remove();
            }

            Remove();
            parent.Nodes.AddRange(childNodes);
            OnCategoryDeleted(parent);
        }

        public override object Clone()
        {
            CategoryNode clon = base.Clone() as CategoryNode;
            clon.IsShowWindows = IsShowWindows;
            clon.IsLableEditable = IsLableEditable;
            return clon;
        }
    }
}
