/*
 * An identity's account at one identity provider.
 */
using Torderel.Framework.Security.IdentityManagement;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class BaseIdentity
    {
        /// <summary>
        /// The account's id at its provider, e.g. the Wma id.
        /// </summary>
        public string Identifier { get; set; }

        public ProviderIdentifier ProviderIdentifier { get; set; }
    }
}
