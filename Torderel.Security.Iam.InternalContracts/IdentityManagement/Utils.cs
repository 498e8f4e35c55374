/*
 * Answers about the IAM environment for code that has no configuration manager at hand: the host's
 * current configuration is asked; and the logged-on user's IAM roles, from the thread's principal.
 */
using System.Threading;
using Torderel.Framework.ConfigurationModel;
using Torderel.Framework.Security;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement
{
    public static partial class Utils
    {
        /// <summary>
        /// Whether the central policy management of IAM is active.
        /// </summary>
        public static bool PolicyManagementActive()
        {
            return new IamEnvironment(XmlConfigurationManager.Current).PolicyManagementActive();
        }

        /// <summary>
        /// The IAM roles of the logged-on user; null when they are not known, or an exception when
        /// <paramref name="required"/> is set.
        /// </summary>
        public static IamRole? GetIamRole(bool required)
        {
            var role = (Thread.CurrentPrincipal as TorderelPrincipal)?.IamRole;
            if (role == null && required)
            {
                throw new System.Security.SecurityException("The IAM roles of the logged-on user are not known.");
            }
            return role;
        }

        /// <summary>
        /// Whether the logged-on user administers the rights (policies).
        /// </summary>
        public static bool IsPolicyAdmin
        {
            get { return GetIamRole(false).Effective().HasFlag(IamRole.PolicyAdmin); }
        }

        /// <summary>
        /// Whether the logged-on user administers IAM.
        /// </summary>
        public static bool IsIamAdmin
        {
            get { return GetIamRole(false).Effective().HasFlag(IamRole.IamAdmin); }
        }

        /// <summary>
        /// The account's former Nuko identifier (its attribute "oldNukoKennung"); null when it has none.
        /// </summary>
        public static string GetOldNukoKennung(BaseIdentity baseIdentity)
        {
            return baseIdentity.IdentityAttributes["oldNukoKennung", false]?.Value as string;
        }

        /// <summary>
        /// The roles in effect: none while they are not known.
        /// </summary>
        public static IamRole Effective(this IamRole? role)
        {
            return role ?? IamRole.None;
        }
    }
}
