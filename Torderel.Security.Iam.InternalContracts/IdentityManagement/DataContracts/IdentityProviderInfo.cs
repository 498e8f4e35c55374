/*
 * An identity provider known to the IAM server.
 */
using Torderel.Framework.Security.IdentityManagement;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class IdentityProviderInfo
    {
        public ProviderIdentifier ProviderIdentifier { get; set; }

        /// <summary>
        /// Whether the provider can be reached.
        /// </summary>
        public bool Available { get; set; }

        public ProviderSpecificData ProviderSpecificData { get; set; }
    }
}
