/*
 * The identity management's options among its settings on the IAM server: where and how Windows
 * (Active Directory) accounts are managed, and how TORDEREL and Nuko users are created and kept.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public partial class IdentityManagerSettings
    {
        /// <summary>
        /// Whether the directory is only read, never written.
        /// </summary>
        public bool AdReadOnly { get; set; }

        /// <summary>
        /// The container new directory accounts are created in; empty for the provider's choice.
        /// </summary>
        public string AdditionalParentContainer { get; set; }

        /// <summary>
        /// The LDAP filter of the directory's users that IAM takes, one or more parenthesized expressions.
        /// </summary>
        public string LdapFilter { get; set; }

        /// <summary>
        /// The universal group every directory account of IAM belongs to.
        /// </summary>
        public string UniversalGroupName { get; set; }

        public bool MultiDomainEnvironment { get; set; }

        public bool AutomaticTorderelUserCreationAllowed { get; set; } = true;

        public bool NukoSync { get; set; } = true;

        public bool CascadingBaseIdentityDelete { get; set; } = true;

        public bool CascadingBaseIdentityUpdate { get; set; } = true;

        public NukoRightsLogic DefaultNukoRightsLogic { get; set; } = NukoRightsLogic.Legacy;

        public bool MoreThanOneEoDatapath { get; set; }

        public bool AdjustmentWizardAutostart { get; set; } = true;

        public bool AreServiceFunctionsActivated { get; set; }

        /// <summary>
        /// The top-level expressions of the LDAP filter ("(a=1)(b=2)" gives two).
        /// </summary>
        public IList<string> GetLdapFilterEntries()
        {
            var entries = new List<string>();
            foreach (Match match in Regex.Matches(this.LdapFilter ?? string.Empty, @"\((?>[^()]+|\((?<open>)|\)(?<-open>))*(?(open)(?!))\)"))
            {
                entries.Add(match.Value);
            }
            return entries;
        }
    }
}
