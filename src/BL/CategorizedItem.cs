namespace DesktopManager.BL
{
    /// <summary>
    /// An item paired with the name of its category.
    /// </summary>
    class CategorizedItem<T> where T : class
    {
        private readonly T r_Item;

        /// <summary>
        /// Pairs the item with the given category.
        /// </summary>
        public CategorizedItem(string i_Category, T i_Item)
        {
            Category = i_Category;
            r_Item = i_Item;
        }

        /// <summary>
        /// The category name; empty while the item has none.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// The categorized item.
        /// </summary>
        public T Item
        {
            get { return r_Item; }
        }
    }
}
