/*
 * Bulk changes of a binding list: each item added or removed raises its own list change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Torderel.Security.Iam.Contracts.Extensions
{
    public static class BindingListExtensions
    {
        public static void AddRange<T>(this BindingList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                list.Add(item);
            }
        }

        public static void RemoveAll<T>(this BindingList<T> list, Func<T, bool> match)
        {
            foreach (var item in list.Where(match).ToList())
            {
                list.Remove(item);
            }
        }
    }
}
