/*
 * The answer to a TorderelIdentityRequest.
 */
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.Messages
{
    public class TorderelIdentityResponse
    {
        /// <summary>
        /// The identity's IsError tells whether the server attached an error message to it.
        /// </summary>
        public TorderelIdentity TorderelIdentity { get; set; }
    }
}
