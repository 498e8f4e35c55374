/*
 * An identity provider known to the IAM server.
 */
using Torderel.Framework.Security.IdentityManagement;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class IdentityProviderInfo
    {
        public ProviderIdentifier ProviderIdentifier { get; set; }
    }
}
