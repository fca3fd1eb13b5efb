using System.Drawing;

namespace DesktopManager.Tree.Nodes.Interfaces
{
    public interface IImageRepresentable
    {
        /// <summary>
        /// May be null when the item has no picture to show.
        /// </summary>
        System.Drawing.Image Image
        {
            get;
        }
        /// <summary>
        /// Get the key that will lead the user to Image list
        /// Image list that belong to the parent treeview
        /// MUST be sorted
        /// </summary>
        string ImageKey
        {
            get;
        }
    }
}
