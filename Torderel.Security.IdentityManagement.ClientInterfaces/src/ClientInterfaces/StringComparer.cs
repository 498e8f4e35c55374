/*
 * Compares the values of a grid column as texts, in the current culture and ignoring case.
 */
namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    using System;
    using System.Collections;

    /// <summary>
    /// Compares grid values as texts.
    /// </summary>
    public sealed class StringComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
