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

        public IdentityAttributes IdentityAttributes { get; set; } = new IdentityAttributes();

        /// <summary>
        /// The attribute's value as text; empty when the attribute is missing.
        /// </summary>
        public string GetStringValue(string name)
        {
            return System.Convert.ToString(this.IdentityAttributes[name, false]?.Value);
        }
    }
}
