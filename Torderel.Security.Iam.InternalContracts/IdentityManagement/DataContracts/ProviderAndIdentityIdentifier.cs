/*
 * Selects identities by provider: those with a base identity at the provider.
 */
using Torderel.Framework.Security.IdentityManagement;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class ProviderAndIdentityIdentifier
    {
        public ProviderIdentifier ProviderIdentifier { get; set; }
    }
}
