using System.Collections.Generic;

namespace LannoLia.DraraZo.Applications.Common.Helpers
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Puts the items in place of the ones the collection holds.
        /// </summary>
        public static void ReplaceWith<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            collection.Clear();
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
