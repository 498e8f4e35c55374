/*
 * Holds a list of answered objects and whether more were found.
 */
using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common
{
    /// <summary>
    /// Objects answered by the provider.
    /// </summary>
    public class ResponseObjects<T>
    {
        public ResponseObjects(List<T> objects = null, bool moreAvailable = false)
        {
            Objects = objects ?? new List<T>();
            MoreAvailable = moreAvailable;
        }

        /// <summary>
        /// The objects found.
        /// </summary>
        public List<T> Objects { get; }

        /// <summary>
        /// True when more objects matched than were answered.
        /// </summary>
        public bool MoreAvailable { get; set; }
    }
}
