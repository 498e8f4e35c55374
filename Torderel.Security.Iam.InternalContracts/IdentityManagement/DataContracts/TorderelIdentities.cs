/*
 * A list of TORDEREL identities.
 */
using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class TorderelIdentities : List<TorderelIdentity>
    {
        /// <summary>
        /// The server's message about the list as a whole; null when there is none.
        /// </summary>
        public ReturnMessage ReturnMessage { get; set; }
    }
}
