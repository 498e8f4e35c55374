/*
 * Stand-in for the host framework's collection extensions (and the data row's).
 */
using System.Collections.Generic;
using System.Data;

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

        public static bool ContainsColumn(this DataRow row, string columnName)
        {
            return row.Table.Columns.Contains(columnName);
        }
    }
}
