using System.Drawing;
using DesktopManager.Tree.DataItem.Interfaces;
using DesktopManager.BL;
namespace DesktopManager.Tree.DataItem.InterfaceImpl
{
    /// <summary>
    /// the data item class for the custom tree
    /// this class represent the logic side of a node in the custom tree
    /// </summary>
    public class WindowTreeNodeDataItem : ITreeNodeDataItemDescrtiptor
    {
        private string m_Title;
        private string m_TreePath;
        private object m_Window;
        private Image m_Image;
        private string m_ImageKey;
        /// <summary>
        /// get the the title of WindowControl
        /// </summary>
        public string Title
        {
            get
            {
                return m_Title;
            }
        }
        /// <summary>
        /// get the path which represent the current path
        /// of the node by its categories in the tree
        /// </summary>
        public string TreePath
        {
            get
            {
                return m_TreePath;
            }
            set
            {
                m_TreePath = value;
            }
        }
        /// <summary>
        /// Returns whatever the setter last accepted, which is always an IWindow or null.
        /// </summary>
        public object DataItem
        {
            get
            {
                return m_Window;
            }
            set
            {
                // если новое значение не равно текущему значению
                if (m_Window != value)
                {
                    // если входящий тип подходит
                    if(value is IWindow window)
                    {
                        m_Title = window.Title;
                        m_Window = window;
                        // A window without an icon clears the image and key of an earlier window.
                        if (window.Icon != null)
                        {
                            m_Image = window.Icon;
                            // The title doubles as the image list key, so two windows sharing a
                            // title share one key.
                            m_ImageKey = window.Title;
                        }
                        else
                        {
                            m_Image = null;
                            m_ImageKey = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Passing null through the other constructor leaves the title, window, image and tree path
        /// all null.
        /// </summary>
        public WindowTreeNodeDataItem() : this (null, null)
        {
        }
        /// <summary>
        /// define logical node
        /// </summary>
        /// <param name="i_Window">IWindowControl</param>
        /// <param name="i_Category">the category</param>
        public WindowTreeNodeDataItem( IWindow i_Window, string i_Category)
        {
            // Goes through the DataItem setter so the title and image are filled from the window
            // in one place.
            DataItem = i_Window;
            this.TreePath = i_Category;
        }
        public Image Image
        {
            get
            {
                return m_Image;
            }
        }

        /// <summary>
        /// Image key for finding image in ImageList
        /// </summary>
        public string ImageKey
        {
            get
            {
                return m_ImageKey;
            }
        }
    }
}
