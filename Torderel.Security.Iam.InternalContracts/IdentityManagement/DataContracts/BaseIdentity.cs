/*
 * An identity's account at one identity provider.
 */
using System.Linq;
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

        public IdentityProviderInfo ProviderInfo { get; set; }

        /// <summary>
        /// The account's logon name, e.g. the sAMAccountName of a directory account or group.
        /// </summary>
        public string IamLogOnName { get; set; }

        public TorderelProviderInstruction Instruction { get; set; }

        /// <summary>
        /// Sets the value of the provider's attribute, adding the attribute when it is missing.
        /// </summary>
        public void SetAttribute(IdentityProviderInfo providerInfo, string name, object value)
        {
            this.IdentityAttributes[name, true].Value = value;
        }

        /// <summary>
        /// The identifier of the TORDEREL identity the account belongs to; empty when it belongs to none.
        /// </summary>
        public string LinkedTo { get; set; }

        /// <summary>
        /// Whether the account is only provisional (not yet created at its provider).
        /// </summary>
        public bool Provisionally { get; set; }

        /// <summary>
        /// Whether the account is active in IAM.
        /// </summary>
        public bool IamIdentityState { get; set; }

        /// <summary>
        /// The server's message about the account, e.g. an error; null when there is none.
        /// </summary>
        public ReturnMessage ReturnMessage { get; set; }

        /// <summary>
        /// Whether the two accounts' attributes differ, or with <paramref name="compareLinkedTo"/> their TORDEREL identities.
        /// </summary>
        public static bool HasChanges(BaseIdentity original, BaseIdentity changed, bool compareLinkedTo)
        {
            return (compareLinkedTo && original.LinkedTo != changed.LinkedTo) || original.IdentityAttributes.Count != changed.IdentityAttributes.Count
                || original.IdentityAttributes.Any(attribute => !Equals(attribute.Value, changed.IdentityAttributes[attribute.Name, false]?.Value));
        }

        /// <summary>
        /// Whether the account was deleted at its provider (its attribute "deleted").
        /// </summary>
        public bool IsDeleted()
        {
            return this.GetBooleanValue("deleted");
        }

        /// <summary>
        /// The attribute's value as a flag; false when the attribute is missing.
        /// </summary>
        public bool GetBooleanValue(string name)
        {
            return System.Convert.ToBoolean(this.IdentityAttributes[name, false]?.Value);
        }

        /// <summary>
        /// The attribute's value as text; empty when the attribute is missing.
        /// </summary>
        public string GetStringValue(string name)
        {
            return System.Convert.ToString(this.IdentityAttributes[name, false]?.Value);
        }
    }
}
