/*
 * Plain data holder pairing a screen number with two category nodes.
 */
namespace DesktopManager.Tree.MenuTags
{
    public class ScreenMenuItemTag
    {
        public DesktopManager.Tree.Nodes.CategoryNode CategoryNode { get; set; }
        public Nodes.CategoryNode CategoryNodeAtPreview { get; set; }
        public int ScreenNumber { get; set; }
    }
}
