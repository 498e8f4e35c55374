/*
 * Reads the local groups a filter takes.
 */
using System.Collections.Generic;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Local
{
    internal static class GetLocalGroupObjects
    {
        /// <summary>
        /// Every group the filter takes is answered at once, with no paging, so Total equals the
        /// list's count and MoreAvailable stays false. A null filter takes all local groups.
        /// </summary>
        internal static ResponseLocalUsersOrGroups GetLocalGroups(LocalFilter filter, List<string> attributesToLoad)
        {
            var response = new ResponseLocalUsersOrGroups();
            foreach (var entry in LocalDirectory.Find("Group", filter))
            {
                // Each entry is disposed as soon as the LocalGroup constructor has copied the
                // asked values out of it.
                using (entry)
                {
                    response.LocalGroupsProperties.Objects.Add(new LocalGroup(entry, attributesToLoad));
                }
            }

            response.Total = response.LocalGroupsProperties.Objects.Count;
            return response;
        }
    }
}
