/*
 * Holds what one local-account query answers: the local users or groups found and their count.
 */
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Local
{
    internal class ResponseLocalUsersOrGroups
    {
        public ResponseObjects<LocalUser> LocalUsersProperties { get; } = new ResponseObjects<LocalUser>();

        public ResponseObjects<LocalGroup> LocalGroupsProperties { get; } = new ResponseObjects<LocalGroup>();

        public int Total { get; set; }
    }
}
