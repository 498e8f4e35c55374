/*
 * The answer to a GetTorderelIdentitiesRequest.
 */
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.Messages
{
    public class GetTorderelIdentitiesResponse
    {
        /// <summary>
        /// Errors may sit on the list's ReturnMessage or on each identity's own ReturnMessage.
        /// </summary>
        public TorderelIdentities TorderelIdentities { get; set; }
    }
}
