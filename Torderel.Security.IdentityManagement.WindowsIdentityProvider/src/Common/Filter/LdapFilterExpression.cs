/*
 * Builds one attribute condition as an LDAP filter with its parentheses, e.g. (primaryGroupID=513);
 * the value is escaped.
 */
using System.Linq;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter
{
    public class LdapFilterExpression
    {
        /// <summary>
        /// Equality of one attribute (one flag with a directory name) and a value.
        /// </summary>
        public LdapFilterExpression(AdUser.Attributes attribute, string value)
        {
            var escaped = string.Concat(value.Select(c => "\\*()\0".IndexOf(c) >= 0 ? "\\" + ((int)c).ToString("x2") : c.ToString()));
            FilterString = "(" + attribute.GetAttributeList().Single() + "=" + escaped + ")";
        }

        public string FilterString { get; }
    }
}
