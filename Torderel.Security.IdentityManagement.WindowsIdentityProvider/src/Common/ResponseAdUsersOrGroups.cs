/*
 * Holds what one directory list query answers: the users or groups found and their count.
 */
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common
{
    internal class ResponseAdUsersOrGroups
    {
        public ResponseObjects<AdUser> AdUsersProperties { get; } = new ResponseObjects<AdUser>();

        public ResponseObjects<AdGroup> AdGroupsProperties { get; } = new ResponseObjects<AdGroup>();

        /// <summary>
        /// Number of matching entries counted by the query.
        /// </summary>
        public int Total { get; set; }
    }
}
