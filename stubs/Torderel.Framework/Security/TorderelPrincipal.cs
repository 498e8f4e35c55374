/*
 * Stand-in for the host framework's principal of the logged-on user.
 */
using System.Security.Principal;
using Torderel.Framework.Security.IdentityManagement;

namespace Torderel.Framework.Security
{
    public class TorderelPrincipal : GenericPrincipal
    {
        public TorderelPrincipal(string displayName)
            : base(new GenericIdentity(displayName), new string[0])
        {
            this.DisplayName = displayName;
        }

        public string DisplayName { get; }

        /// <summary>
        /// The id of the user's TORDEREL identity in IAM.
        /// </summary>
        public string TorderelId { get; set; }

        public string GivenName { get; set; }

        public string SurName { get; set; }

        /// <summary>
        /// The user's IAM roles; null until they are known.
        /// </summary>
        public IamRole? IamRole { get; set; }

        /// <summary>
        /// The provider of the user's Windows account, e.g. "LDAP://…" for a domain or "WinNT://…" for a local account.
        /// </summary>
        public string WindowsProvider { get; set; }
    }
}
