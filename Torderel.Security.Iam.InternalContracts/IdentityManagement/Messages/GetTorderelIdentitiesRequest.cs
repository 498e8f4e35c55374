/*
 * Asks for the TORDEREL identities, all or those of one provider.
 */
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;

namespace Torderel.Security.IdentityManagement.Messages
{
    public class GetTorderelIdentitiesRequest
    {
        public FillMode FillMode { get; set; }

        /// <summary>
        /// The provider whose identities are asked for; without a provider identifier, all identities.
        /// </summary>
        public ProviderAndIdentityIdentifier ProviderAndIdentityIdentifier { get; set; } = new ProviderAndIdentityIdentifier();
    }
}
