/*
 * Asks for one TORDEREL identity by its id.
 */
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;

namespace Torderel.Security.IdentityManagement.Messages
{
    public class TorderelIdentityRequest
    {
        public FillMode FillMode { get; set; }

        public string TorderelIdentityIdentifier { get; set; }
    }
}
