/*
 * Reads the local users a filter takes and checks whether a user is a direct member of a local
 * group.
 */
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Local
{
    internal static class GetLocalUserObjects
    {
        /// <summary>
        /// This works like GetLocalGroups: all matches come at once, so Total is the list's count
        /// and MoreAvailable stays false. Each entry is disposed after LocalUser has copied from
        /// it, so no LocalUser keeps an open entry.
        /// </summary>
        internal static ResponseLocalUsersOrGroups GetLocalUsers(LocalFilter filter, List<string> attributesToLoad)
        {
            var response = new ResponseLocalUsersOrGroups();
            foreach (var entry in LocalDirectory.Find("User", filter))
            {
                using (entry)
                {
                    response.LocalUsersProperties.Objects.Add(new LocalUser(entry, attributesToLoad));
                }
            }

            response.Total = response.LocalUsersProperties.Objects.Count;
            return response;
        }

        /// <summary>
        /// True when the user (null: the user of this process) is a direct member of the group.
        /// </summary>
        internal static bool IsLocalUserMemberOfLocalGroup(SingleKeyAttribute groupKeys, SingleKeyAttribute userKeys)
        {
            // The SID to compare is the current process user's when userKeys is null, else the
            // given SID, else the SID of the first local user the logon name finds. When that
            // lookup finds none, userSid is null, no member matches, and the method answers false.
            var userSid = userKeys == null ? WindowsIdentity.GetCurrent().User
                : userKeys.Sid ?? GetLocalUsers(LocalDirectory.GetFilter(userKeys), new List<string> { "SID" }).LocalUsersProperties.Objects.FirstOrDefault()?.Sid;
            foreach (var group in LocalDirectory.Find("Group", LocalDirectory.GetFilter(groupKeys)))
            {
                using (group)
                {
                    // Members lists only the group's direct members, so a user who belongs only
                    // through a nested group is not found. The return inside the usings still
                    // disposes memberEntry and group.
                    foreach (var member in (IEnumerable)group.Invoke("Members"))
                    {
                        using (var memberEntry = new DirectoryEntry(member))
                        {
                            if (LocalDirectory.GetSid(memberEntry).Equals(userSid))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
