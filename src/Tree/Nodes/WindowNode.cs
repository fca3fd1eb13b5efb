/*
 * Tree node representing one window through a data-item descriptor. Assigning the descriptor
 * copies its title, tree path and image key onto the node. If the data item is an
 * IInteractiveWindow, the assignment also subscribes to that window's state changes and re-raises
 * them as this node's WindowStateChangedEvent. SetWindowState shows or hides the underlying
 * window. Drops and double-clicks are exposed as events raised by OnDropped and
 * OnItemDoubleClicked.
 */
using System;
using DesktopManager.BL.Window;
using DesktopManager.Tree.DataItem.Interfaces;
using DesktopManager.Tree.Nodes.Interfaces;
using System.Windows.Forms;

namespace DesktopManager.Tree.Nodes
{
    public class WindowNode : TreeNode, IDragAndDropable, IsEditable, IDoubleClickable, IImageRepresentable
    {
        private ITreeNodeDataItemDescrtiptor m_DataSourceDesciptor;

        public event EventHandler<EventArgsWindowStateChanged> WindowStateChangedEvent;

        public ITreeNodeDataItemDescrtiptor DataSourceDesciptor
        {
            get
            {
                return m_DataSourceDesciptor;
            }

            set
            {
                // Runs only when the descriptor actually changes. Assigning null clears the field
                // but leaves the text, name and image as they were.
                if (m_DataSourceDesciptor != value)
                {
                    m_DataSourceDesciptor = value;
                    if (value != null)
                    {
                        // Display text is capped at 50 characters: an 80-character title shows its
                        // first 50, a 20-character title shows in full. The tooltip and Name keep
                        // the whole title.
                        this.Text = m_DataSourceDesciptor.Title.Substring(0, Math.Min(m_DataSourceDesciptor.Title.Length, 50));
                        this.ToolTipText = m_DataSourceDesciptor.Title;
                        m_Path = m_DataSourceDesciptor.TreePath;
                        this.Name = m_DataSourceDesciptor.Title;
                        // Image keys are copied only when the descriptor has an image, otherwise
                        // the node keeps its current keys.
                        if (m_DataSourceDesciptor.Image != null)
                        {
                            this.ImageKey = m_DataSourceDesciptor.ImageKey;
                            this.SelectedImageKey = m_DataSourceDesciptor.ImageKey;
                        }
                        
                        IInteractiveWindow interWindow = m_DataSourceDesciptor.DataItem as IInteractiveWindow;
                        if (interWindow != null)
                        {
                            interWindow.WindowStateChangedEvent += interWindow_WindowStateChangedEvent;
                        }

                        this.ForeColor = System.Drawing.Color.Black;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the window's state at the moment of raising. This assumes the data item is an
        /// IInteractiveWindow, which holds whenever this is reached through the subscription made
        /// in the descriptor setter.
        /// </summary>
        public void OnWindowStateChanged()
        {
            if (WindowStateChangedEvent != null)
            {
                WindowStateChangedEvent(this, new EventArgsWindowStateChanged((DataSource as IInteractiveWindow).State));
            }
        }

        public object DataSource
        {
            // Requires a descriptor; a node built with the parameterless constructor has none.
            get { return m_DataSourceDesciptor.DataItem; }
        }

        private string m_Path;

        public string Path
        {
            get { return m_Path; }
            set { m_Path = value; }
        }

        /// <summary>
        /// Calls on the wrapped window change its tracked State. The resulting event then flows
        /// back through interWindow_WindowStateChangedEvent to this node's own
        /// WindowStateChangedEvent.
        /// </summary>
        public void SetWindowState(bool i_IsShown)
        {
            IInteractiveWindow window = DataSource as IInteractiveWindow;

            if(i_IsShown)
            {
                window.Show();
            }
            else
            {
                window.Hide();
            }
        }

        public System.Drawing.Image Image
        {
            get { return m_DataSourceDesciptor.Image; }
        }

        public WindowNode(ITreeNodeDataItemDescrtiptor i_DataItem)
        {
            // Goes through the property so the setup and subscription run. A null argument leaves
            // the node blank.
            this.DataSourceDesciptor = i_DataItem;
        }

        void interWindow_WindowStateChangedEvent(object sender, EventArgsWindowStateChanged e)
        {
            OnWindowStateChanged();
        }

        public event EventHandler ItemDropped;

        public void OnDropped()
        {
            if (ItemDropped != null)
            {
                ItemDropped(this, EventArgs.Empty);
            }
        }

        public bool IsLableEditable
        {
            get { return false; }
        }

        public event EventHandler ItemDoubleClicked;
        public void OnItemDoubleClicked()
        {
            if (ItemDoubleClicked != null)
            {
                ItemDoubleClicked(this, EventArgs.Empty);
            }
        }

        public WindowNode()
            : this(null)
        { }


        /// <summary>
        /// TreeNode.Clone creates the copy through this type's parameterless constructor, so the
        /// cast succeeds and the clone's descriptor starts null. Assigning it runs the full setter,
        /// so the clone also subscribes to the same window's state changes.
        /// </summary>
        public override object Clone()
        {
            WindowNode cloned = base.Clone() as WindowNode;
            cloned.DataSourceDesciptor = DataSourceDesciptor;
            return cloned;
        }

        string IImageRepresentable.ImageKey
        {
            get { return ImageKey; }
        }
    }
}
