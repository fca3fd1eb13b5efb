/*
 * Bundles a tree manager with a category node into one object.
 */
using DesktopManager.Tree.Nodes;

namespace DesktopManager.Tree.MenuTags
{
    public class ActiveDesktopItemTag
    {
        public WindowsTreeManager TreeManager { get; set; }
        public CategoryNode CategoryNode { get; set; }
    }
}
