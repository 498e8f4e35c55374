/*
 * Stand-in for the host framework's collection extensions.
 */
using System.Collections.Generic;

namespace Torderel.Framework.Collections
{
    public static class CollectionExtensions
    {
        public static void AddIfNoExists<T>(this ICollection<T> collection, T item)
        {
            if (!collection.Contains(item))
            {
                collection.Add(item);
            }
        }
    }
}
