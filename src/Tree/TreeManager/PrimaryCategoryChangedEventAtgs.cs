using System;

namespace DesktopManager.Tree.TreeManager
{
    /// <summary>
    /// Carries the name of the category that became the primary one.
    /// </summary>
    public class PrimaryCategoryChangedEventAtgs : EventArgs
    {
        private readonly string r_CategoryName;

        /// <summary>
        /// Name of the new primary category.
        /// </summary>
        public string CategoryName
        {
            get { return r_CategoryName; }
        }

        /// <summary>
        /// Creates the arguments for the named category.
        /// </summary>
        public PrimaryCategoryChangedEventAtgs(string i_CategoryName)
        {
            r_CategoryName = i_CategoryName;
        }
    }
}
