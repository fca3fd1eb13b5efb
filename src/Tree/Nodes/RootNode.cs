/*
 * Serializable root tree node labelled "Windows". It can show or hide every window node beneath it
 * and add new category nodes. It accepts received items by passing each one to two receivers: a
 * dropped TreeNode is moved under this node, and a string is stored in the standby path list. Only
 * the label-editable and show-windows flags are written by the Serialize override. The
 * deserializing constructor therefore rebuilds the context menu and receivers and ensures the path
 * list exists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DesktopManager.Tree.Nodes.InterfaceImp;
using DesktopManager.Tree.Nodes.Interfaces;
using DesktopManager.Tree.Utilities;
using DesktopManager.Tree.MenuTags;
using System.Runtime.Serialization;
using CategoryNode = DesktopManager.Tree.Nodes.CategoryNode;
using DesktopManager.Tree.Nodes.InterfaceImpl;

namespace DesktopManager.Tree.Nodes
{
    [Serializable()]
    public class RootNode : TreeNode, IsEditable, IImageRepresentable, IReceiver
    {
        /// <summary>
        /// Not written by Serialize, so after deserialization it starts as a new empty list.
        /// </summary>
        private List<string> m_ListStandByFilePaths;


        /// <summary>
        /// Shared toggle state for the whole subtree. It records what the last toggle applied; it
        /// is not read back from individual windows.
        /// </summary>
        private bool m_IsShowWindows = true;

        public List<string> ListStandByFilePaths
        {
            get
            {
                return m_ListStandByFilePaths;
            }
            set
            {
                m_ListStandByFilePaths = value;
            }
        }
        public bool IsShowWindows
        {
            get
            {
                return m_IsShowWindows;
            }
            set
            {
                m_IsShowWindows = value;
            }
        }

        protected bool m_IsLableEditable;
        /// <summary>
        /// Excluded from binary serialization; it is recreated by setTreeNodeReciever after either
        /// constructor.
        /// </summary>
        [NonSerialized]
        private TreeNodeReciever m_TreeNodeReciever;
        private FilePathReciever m_FilePathReciever;

        public bool IsLableEditable
        {
            get
            {
                return m_IsLableEditable;
            }

            set
            {
                m_IsLableEditable = value;
            }
        }

        /// <summary>
        /// TreeNode's serialization constructor calls Deserialize during the base call, so the
        /// flags are restored before the menu and receivers are rebuilt here.
        /// </summary>
        protected RootNode(System.Runtime.Serialization.SerializationInfo i_Info, System.Runtime.Serialization.StreamingContext i_Context)
            : base(i_Info, i_Context)
        {
            setContextMenu();
            setTreeNodeReciever();
            if (m_ListStandByFilePaths == null)
            {
                m_ListStandByFilePaths = new List<string>();
            }
        }

        public RootNode()
        {
            InitProperties();
            setTreeNodeReciever();
            m_ListStandByFilePaths = new List<string>();
        }

        private void setTreeNodeReciever()
        {
            m_TreeNodeReciever = new TreeNodeReciever(this);
            m_FilePathReciever = new FilePathReciever(this);
        }

        protected override void Serialize(SerializationInfo si, StreamingContext context)
        {
            base.Serialize(si, context);
            si.AddValue("m_IsLableEditable", m_IsLableEditable);
            si.AddValue("m_IsShowWindows", m_IsShowWindows);
        }

        protected override void Deserialize(SerializationInfo serializationInfo, StreamingContext context)
        {
            base.Deserialize(serializationInfo, context);
            this.m_IsLableEditable = serializationInfo.GetBoolean("m_IsLableEditable");
            // Uses the property, but only the field is affected; it does not show or hide any
            // window.
            this.IsShowWindows = serializationInfo.GetBoolean("m_IsShowWindows");
        }

        /// <summary>
        /// Virtual so derived node types can replace the root's text, name, image key and colour.
        /// SelectedImageIndex -1 with an empty SelectedImageKey leaves no separate selected image.
        /// </summary>
        protected virtual void InitProperties()
        {
            Text = "Windows";
            setContextMenu();
            m_IsLableEditable = false;
            Name = "Windows";
            this.ImageKey = "Root";
            this.SelectedImageKey = string.Empty;
            this.SelectedImageIndex = -1;

            this.ForeColor = System.Drawing.Color.Blue;

        }

        private void setContextMenu()
        {
            ContextMenuStrip = GetContextMenu();
        }

        /// <summary>
        /// Returns an empty menu here; derived types can override this to supply items.
        /// </summary>
        protected virtual ContextMenuStrip GetContextMenu()
        {
            ContextMenuStrip contextMenu = new ContextMenuStrip();



            return contextMenu;
        }


        private void toggleAllItem_Click(object sender, EventArgs e)
        {       
            ToogleNodes();
        }

        /// <summary>
        /// Flips the flag first, then applies it: starting from true, the first call hides every
        /// window node in the subtree and the second shows them all.
        /// </summary>
        public void ToogleNodes()
        {
            m_IsShowWindows = !m_IsShowWindows;
            ToogleNodesHelper(this);
        }

        /// <summary>
        /// Recurses depth first, so children are handled before their parent. Only WindowNode
        /// instances change a window; other nodes are only traversed.
        /// </summary>
        protected void ToogleNodesHelper(TreeNode i_ParentNode)
        {
            foreach (TreeNode node in i_ParentNode.Nodes)
            {
                ToogleNodesHelper(node);
            }

            WindowNode windowNode = i_ParentNode as WindowNode;
            if(windowNode != null)
            {
                windowNode.SetWindowState(m_IsShowWindows);
            }
        }

        private void newCategoryEventHandler(object i_Sender, EventArgs e)
        {
            addNewCategory();
        }

         /// <summary>
         /// Needs the node to already be in a TreeView, since TreeView is null otherwise. BeginEdit
         /// throws InvalidOperationException unless that TreeView has LabelEdit enabled. The
         /// deletion handler is attached before the node is added, so it is in place for the node's
         /// whole life in the tree.
         /// </summary>
         public void addNewCategory()
        {
             CategoryNode newNode = new CategoryNode();
             newNode.CategoryDeleted += newNode_CategoryDeleted;
             Nodes.Add(newNode);
             Expand();
             TreeView.SelectedNode = newNode;
             newNode.BeginEdit();
        }

        /// <summary>
        /// Hands the deleted category to DraggedItemPathUpdator so the paths of its children are
        /// updated.
        /// </summary>
        protected void newNode_CategoryDeleted(object sender, EventArgs e)
        {
            TreeNode deletedNode = sender as TreeNode;
            DraggedItemPathUpdator pathUpdator = new DraggedItemPathUpdator();
            
            pathUpdator.UpdateChildrenPath(deletedNode);
           
        }

        /// <summary>
        /// The root has no image of its own; derived types can override this.
        /// </summary>
        public virtual System.Drawing.Image Image
        {
            get { return null; }
        }

        /// <summary>
        /// Every object goes to both receivers, and each ignores types it does not handle. A
        /// TreeNode is therefore moved and a string is recorded, but never both.
        /// </summary>
        public virtual void Receive(object i_RecievedNode)
        {
            m_TreeNodeReciever.Receive(i_RecievedNode);
            m_FilePathReciever.Receive(i_RecievedNode);
        }

        string IImageRepresentable.ImageKey
        {
            get { return ImageKey; }
        }
    }
}
