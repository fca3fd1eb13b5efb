/*
 * Drives a WinForms TreeView that holds a root node, category nodes and window nodes, and handles
 * drag and drop, label editing, double clicks and path-based insertion for it. Assigning TreeView
 * subscribes the handlers, sets view properties and adds the root node, so a manager built with no
 * view does nothing until one is assigned. m_IsBusy goes up when a drag enters or an allowed label
 * edit starts, and comes down when the drag leaves or drops or the edit ends. While it is up,
 * AddNodeByFullPath and ClearWindowLeaves return without touching the tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DesktopManager.Tree.MenuTags;
using DesktopManager.Tree.Nodes;
using DesktopManager.Tree.Nodes.Interfaces;
using DesktopManager.Tree.Utilities;

namespace DesktopManager.Tree
{
    public class WindowsTreeManager : IControlStateDescriptor
    {
        /// <summary>
        /// A shared 1 by 1 placeholder used for the Root and Category image keys and for any node
        /// whose own image is null.
        /// </summary>
        protected static Image s_DefualtImage = new Bitmap(1, 1);
        /// <summary>
        /// Format name under which a dragged WindowNode is looked up in the drag data.
        /// </summary>
        protected static string s_TreeNodeStrongName = typeof(WindowNode).FullName;
        /// <summary>
        /// Same string as DataFormats.FileDrop, the format Explorer uses for dragged files.
        /// </summary>
        private static string s_FileDrop = "FileDrop";
        
        private TreeView m_TreeView;
        private DraggedItemPathUpdator m_DraggedItemPathUpdator;
        /// <summary>
        /// True during a drag or an allowed label edit. Path insertion and leaf clearing are
        /// skipped meanwhile, so refreshes do not move nodes under the user.
        /// </summary>
        private bool m_IsBusy;
        private CategoryNode m_PrimaryCategory;
        private List<CategoryNode> m_ColCategories;

        public TreeView TreeView
        {
            get { return m_TreeView; }
            set
            {
                // Wiring runs only when the value changes to a non-null view. Assigning null just
                // clears the reference, and assigning the same view again does not subscribe
                // twice.
                if (m_TreeView != value)
                {
                    m_TreeView = value;
                    if (value != null)
                    {
                        attachToEvents();
                        setProperties();
                        SetRootNode();
                    }
                }
            }
        }

        public List<CategoryNode> ColCategories
        {
            get
            {
                // Created on first read, so callers never get null unless they assign it.
                if (m_ColCategories == null)
                {
                    m_ColCategories = new List<CategoryNode>();
                }

                return m_ColCategories;
            }
            set { m_ColCategories = value; }
        }

        public CategoryNode PrimaryCategory
        {
            get { return m_PrimaryCategory; }
            set
            {
                // Does nothing while no primary category exists or when value is null. The setter
                // never stores value; SetActiveCategory is what assigns m_PrimaryCategory.
                if (m_PrimaryCategory != null && value != null)
                {
                    foreach (CategoryNode category in ColCategories)
                    {
                        // Categories are matched by Name, so any category sharing the chosen name
                        // is left untouched along with it.
                        if (category.Name != value.Name)
                        {
                            // ToogleNodes flips the flag first, so every other category ends
                            // hidden whatever its state was.
                            category.IsShowWindows = true;
                            category.ToogleNodes();
                            category.Collapse();
                        }
                    }

                    // The chosen category ends shown whatever its state was.
                    value.IsShowWindows = false;
                    value.ToogleNodes();
                }
            }
        }
        /// <summary>
        /// Stores the category and raises EventPrimaryCategoryChanged without showing or hiding any
        /// nodes.
        /// </summary>
        public void SetActiveCategory(CategoryNode i_Category)
        {
            m_PrimaryCategory = i_Category;
            OnPrimaryCategoryChanged(i_Category);
        }

        private void OnPrimaryCategoryChanged(CategoryNode i_Category)
        {
            if (EventPrimaryCategoryChanged != null)
            {
                // Handlers receive only the category name. A null category throws here when a
                // handler is attached.
                EventPrimaryCategoryChanged(this, new TreeManager.PrimaryCategoryChangedEventAtgs(i_Category.Name));
            }
        }

        public event EventHandler<TreeManager.PrimaryCategoryChangedEventAtgs> EventPrimaryCategoryChanged;
        /// <summary>
        /// The new category goes directly under the root node and into ColCategories. This needs a
        /// TreeView with at least one node.
        /// </summary>
        public  CategoryNode AddCategory()
        {
            CategoryNode newNode = new CategoryNode();
            GetRootNode().Nodes.Add(newNode);
            ColCategories.Add(newNode);
            return newNode;
        }

        public void ChangePrimaryCategory()
        {
            return;
        }
        
        public WindowsTreeManager(TreeView i_TreeView)
        {
            TreeView = i_TreeView;
            m_DraggedItemPathUpdator = new DraggedItemPathUpdator();
        }

        /// <summary>
        /// The first top-level node, which SetRootNode adds. It throws if no view is assigned or
        /// the view has no nodes.
        /// </summary>
        public virtual TreeNode GetRootNode()
        {
            return TreeView.Nodes[0];
        }

        protected virtual void SetRootNode()
        {
            addRootNode().Expand();
        }

        /// <summary>
        /// Leaves TreeView null; assigning it later performs the wiring.
        /// </summary>
        public WindowsTreeManager() : this(null)
        {
            
        }

        private void setProperties()
        {
            m_TreeView.AllowDrop = true;
            m_TreeView.LabelEdit = true;
            m_TreeView.ShowNodeToolTips = true;
            m_TreeView.ImageList = new ImageList();
            m_TreeView.ImageList.Images.Add("Root", s_DefualtImage);
            m_TreeView.ImageList.Images.Add("Category", s_DefualtImage);
            // AddNodeByFullPath splits paths on this character, so a node name containing "@" is
            // read as two segments.
            m_TreeView.PathSeparator = "@";
        }

        private RootNode addRootNode()
        {
            RootNode rootNode = new RootNode();

            m_TreeView.Nodes.Add(rootNode);
            return rootNode;
        }

        private void attachToEvents()
        {
            m_TreeView.DragDrop += treeView_DragDrop;
            m_TreeView.DragEnter += treeView_DragEnter;
            m_TreeView.ItemDrag += treeView_ItemDrag;
            m_TreeView.DragLeave += WindowsTree_DragLeave;
            m_TreeView.DragOver += WindowsTree_DragOver;
            m_TreeView.BeforeLabelEdit += WindowsTree_BeforeLabelEdit;
            m_TreeView.AfterLabelEdit += WindowsTree_AfterLabelEdit;
            m_TreeView.MouseDoubleClick += WindowsTree_MouseDoubleClick;
            m_TreeView.NodeMouseClick += WindowsTree_NodeMouseClick;
        }

        /// <summary>
        /// Selects a node on any button click, because DragEnter decides by the selected node.
        /// </summary>
        private void WindowsTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            e.Node.TreeView.SelectedNode = e.Node;
        }

        private void WindowsTree_DragLeave(object sender, EventArgs e)
        {
            m_IsBusy = false;
        }

        private void WindowsTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeView treeView = sender as TreeView;
            Point clickedPoint = new Point(e.X, e.Y);
            TreeNode clickedTreeNode = treeView.GetNodeAt(clickedPoint);

            // Only nodes that implement IDoubleClickable react; a click on empty space yields null
            // and is ignored.
            if (clickedTreeNode is IDoubleClickable)
            {
                (clickedTreeNode as IDoubleClickable).OnItemDoubleClicked();
            }
        }

        private void WindowsTree_DragOver(object sender, DragEventArgs e)
        {
            TreeView treeView = sender as TreeView;
            Point clientPoint = treeView.PointToClient(new Point(e.X, e.Y));
            TreeNode targetTreeNode = treeView.GetNodeAt(clientPoint);
            // Over empty space inside the view a move is allowed, because DragDrop sends such
            // drops to the root node.
            if (targetTreeNode == null)
            {
                if (treeView.DisplayRectangle.Contains(clientPoint))
                {
                    e.Effect = DragDropEffects.Move;
                }

                return;
            }

            // A node drop is accepted only onto an IReceiver when the data holds a
            // drag-and-dropable node. A file drop is accepted over any node, receiver or not.
            if (!(targetTreeNode is IReceiver) ||
                !(e.Data.GetData(s_TreeNodeStrongName) is IDragAndDropable))
            {
                if (!e.Data.GetFormats().Contains(s_FileDrop))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
            }

            e.Effect = DragDropEffects.Move;
            // Selecting the node under the cursor highlights the current drop target.
            targetTreeNode.TreeView.SelectedNode = targetTreeNode;
        }

        private void WindowsTree_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            try
            {
                // Label is null when the edit is cancelled or the text is left unchanged, so the
                // node keeps its old text.
                if (!string.IsNullOrEmpty(e.Label))
                {
                    e.Node.Text = e.Label;
                    // Name is kept equal to the text so the key lookups in AddNodeByFullPath find
                    // the node by its new label. Descendants are then told they were dropped so
                    // they can react to the new path.
                    e.Node.Name = e.Label;
                    m_DraggedItemPathUpdator.UpdateChildrenPath(e.Node);
                }
            }
            finally
            {
                // Runs even if an update throws, so a failed edit cannot leave the manager busy.
                m_IsBusy = false;
            }
        }
        public event EventHandler TreeNodeAddedToTree;
        /// <summary>
        /// While busy the node is silently discarded and no event is raised. An empty path puts the
        /// node under PrimaryCategory if one is set, otherwise under the root.
        /// </summary>
        public void AddNodeByFullPath(TreeNode i_Node, string i_Path)
        {
            if (!m_IsBusy)
            {
                TreeNode parentNode = GetRootNode();
                if (!string.IsNullOrEmpty(i_Path))
                {
                    // Example: "Root@Work@Editor@Title" splits into [Root, Work, Editor, Title].
                    // The first segment (the root) and the last (the node's own text) are dropped,
                    // leaving [Work, Editor]. The walk then finds root.Nodes["Work"], then
                    // Work.Nodes["Editor"], and adds the node under Editor. A path with fewer than
                    // two non-empty segments throws ArgumentOutOfRangeException.
                    List<string> listOfNodes = i_Path.Split(m_TreeView.PathSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                    listOfNodes.Remove(listOfNodes[0]);
                    listOfNodes.Remove(listOfNodes[listOfNodes.Count - 1]);

                    TreeNodeCollection currentNodes = parentNode.Nodes;
                    foreach (string currentPath in listOfNodes)
                    {
                        // A segment that names no node, such as a part of a window title that holds
                        // the separator, ends the walk at the last node found.
                        if (!currentNodes.ContainsKey(currentPath.Trim()))
                        {
                            break;
                        }

                        parentNode = currentNodes[currentPath.Trim()];
                        currentNodes = parentNode.Nodes;
                    }
                }
                else if (PrimaryCategory != null)
                {
                    parentNode = PrimaryCategory;
                }

                parentNode.Nodes.Add(i_Node);
                // Subscribers are told before the node's image is registered, with the node as
                // sender.
                OnTreeNodeAddedToTree(i_Node);
                TryAddNodeImageToTreeImageList(i_Node);
            }
        }

        protected void OnTreeNodeAddedToTree(TreeNode i_Node)
        {
            if (TreeNodeAddedToTree != null)
            {
                TreeNodeAddedToTree(i_Node, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The first image registered for a key is kept, so later nodes that share an ImageKey show
        /// that image even if theirs differs.
        /// </summary>
        private void TryAddNodeImageToTreeImageList(TreeNode i_Node)
        {
            IImageRepresentable imageRepTreeNode = i_Node as IImageRepresentable;
            if (imageRepTreeNode != null)
            {
                if (m_TreeView.ImageList == null)
                {
                    m_TreeView.ImageList = new ImageList();
                }

                var nodeImage = imageRepTreeNode.Image;
                if (nodeImage == null)
                {
                    nodeImage = s_DefualtImage;
                }

                if (!m_TreeView.ImageList.Images.ContainsKey(imageRepTreeNode.ImageKey))
                {
                    m_TreeView.ImageList.Images.Add(imageRepTreeNode.ImageKey, nodeImage);
                }
            }
        }

        public void ClearWindowLeaves()
        {
            if (!m_IsBusy)
            {
                // Nodes are gathered first and removed afterwards, because removing during the
                // walk would change the collections being enumerated.
                List<TreeNode> treeNodesToRemove = new List<TreeNode>();
                foreach (TreeNode currentRootNode in m_TreeView.Nodes)
                {
                    ClearWindowLeavesHelper(currentRootNode, treeNodesToRemove);
                }

                foreach (TreeNode treeNode in treeNodesToRemove)
                {
                    // Removing a WindowNode also removes its whole subtree, so window nodes nested
                    // under it go with it.
                    treeNode.Remove();
                }
            }
        }

        /// <summary>
        /// Post-order, so nested window nodes are listed before the nodes that hold them.
        /// </summary>
        protected void ClearWindowLeavesHelper(TreeNode i_RootNode, List<TreeNode> treeNodesToRemove)
        {
            foreach (TreeNode currentNode in i_RootNode.Nodes)
            {
                ClearWindowLeavesHelper(currentNode, treeNodesToRemove);
            }

            if (i_RootNode is WindowNode)
            {
                treeNodesToRemove.Add(i_RootNode);
            }
        }

        private void WindowsTree_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Nodes that do not implement IsEditable can always be edited and leave the busy flag
            // alone.
            IsEditable isEditableNode = e.Node as IsEditable;
            if (isEditableNode != null)
            {
                e.CancelEdit = !isEditableNode.IsLableEditable;
                // Busy only when the edit actually proceeds; a cancelled edit raises no
                // AfterLabelEdit to clear the flag.
                m_IsBusy = !e.CancelEdit;
            }
        }

        private void treeView_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                TreeView treeView = sender as TreeView;
                Point clientPoint = treeView.PointToClient(new Point(e.X, e.Y));
                TreeNode targetTreeNode = treeView.GetNodeAt(clientPoint);
                if (targetTreeNode == null)
                {
                    // A drop on empty space goes to the first top-level node, matching what
                    // DragOver allows.
                    targetTreeNode = treeView.Nodes[0];
                }

                IReceiver receiver = targetTreeNode as IReceiver;
                if (receiver != null)
                {
                    object draggedItemTreeNode = null;
                    // autoConvert false requires the exact format name. Otherwise only the first
                    // path of a file drop is taken, and with neither format the receiver gets
                    // null.
                    if (e.Data.GetDataPresent(s_TreeNodeStrongName, autoConvert: false))
                    {
                        draggedItemTreeNode = e.Data.GetData(s_TreeNodeStrongName) as TreeNode;
                    }
                    else if (e.Data.GetFormats().Contains(s_FileDrop))
                    {
                        draggedItemTreeNode = (e.Data.GetData(s_FileDrop) as string[])[0];
                    }

                    receiver.Receive(draggedItemTreeNode);
                    IDragAndDropable dragAndDroppable = draggedItemTreeNode as IDragAndDropable;
                    if (dragAndDroppable != null)
                    {
                        // Only the dragged node itself is notified here, after the receiver has
                        // taken it.
                        dragAndDroppable.OnDropped();
                    }
                }
            }
            finally
            {
                // Runs even if Receive throws, so a failed drop still clears the busy flag.
                e.Effect = DragDropEffects.None;
                m_IsBusy = false;
            }
        }

        private void treeView_DragEnter(object sender, DragEventArgs e)
        {
            // Set at the start of every drag, even one that is then refused.
            m_IsBusy = true;
            if (e.Data.GetFormats().Contains(s_FileDrop))
            {
                e.Effect = DragDropEffects.Move;
                return;
            }

            // A node drag is judged by the currently selected node rather than by the drag data.
            TreeNode draggedItem = (sender as TreeView).SelectedNode;

            if (draggedItem is IDragAndDropable)
            {
                e.Effect = DragDropEffects.Move;
                return;
            }

            e.Effect = DragDropEffects.None;
        }

        private void treeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The dragged node itself becomes the drag data. DoDragDrop blocks until the drag
            // ends.
            m_TreeView.DoDragDrop(e.Item, DragDropEffects.Move);
        }  

        /// <summary>
        /// Lets callers check whether a drag or label edit is in progress before refreshing the
        /// tree.
        /// </summary>
        public bool IsBusy
        {
            get { return m_IsBusy; }
        }
    }
}
