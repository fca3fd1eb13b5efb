/*
 * Pairs items with category strings in a list, matching items by reference because == on a
 * class-constrained type parameter compares references. New items start with an empty category.
 * Reads and updates use Single, so asking about an item that was never added throws
 * InvalidOperationException.
 */
using System.Collections.Generic;
using System.Linq;

namespace DesktopManager.BL
{
    class CategorizetItemCollection<T> where T : class
    {
        private List<CategorizedItem<T>> m_CategorizedItemCollection;

        public CategorizetItemCollection()
        {
            m_CategorizedItemCollection = new List<CategorizedItem<T>>();
        }

        /// <summary>
        /// Returns true when the item was already present and nothing was added, and false after
        /// adding it.
        /// </summary>
        public bool TryAddItem(T i_Item)
        {
            bool alreadyExist = m_CategorizedItemCollection.Where(collectionItem => collectionItem.Item == i_Item).Count() != 0;
            if (!alreadyExist)
            {
                m_CategorizedItemCollection.Add(new CategorizedItem<T>(string.Empty, i_Item));
            }

            return alreadyExist;
        }

        public string GetItemCategory(T i_Item)
        {
            string result = m_CategorizedItemCollection.Where(coolectionItem => coolectionItem.Item == i_Item).Single().Category;
            return result;
        }

        public void SetItemCategory(T i_Item, string i_NewCategory)
        {
            CategorizedItem<T> result = m_CategorizedItemCollection.Where(coolectionItem => coolectionItem.Item == i_Item).Single();
            result.Category = i_NewCategory;
        }
    }
}
