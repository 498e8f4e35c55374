/*
 * The identity management's answers about the Windows network: the directory account of the host's
 * settings (Directory/Server, User and Password), whether a container exists in the directory,
 * whether Exchange publishes its Autodiscover service connection point there, the PowerShell
 * version installed; the logged-on user's kind by its IAM roles; whether the Nuko provider offers
 * the allow logic ("Freigabeprinzip"), and distinguished names without their escapes.
 */
using System.DirectoryServices;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Torderel.Framework.ConfigurationModel;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement
{
    public static partial class Utils
    {
        /// <summary>
        /// The account the directory is read with; its domain is the directory's server.
        /// </summary>
        public static NetworkCredential DirectoryCredential
        {
            get
            {
                return new NetworkCredential(XmlConfigurationManager.Current.GetSetting("Directory/User"),
                    XmlConfigurationManager.Current.GetSetting("Directory/Password"), XmlConfigurationManager.Current.GetSetting("Directory/Server"));
            }
        }

        /// <summary>
        /// Whether the logged-on user administers the identities.
        /// </summary>
        public static bool IsIdentityAdmin
        {
            get { return IsIamAdmin; }
        }

        /// <summary>
        /// Whether the logged-on user confirms identities.
        /// </summary>
        public static bool IsIdentityConfirmer
        {
            get { return GetIamRole(false).Effective().HasFlag(IamRole.IdentityConfirmer); }
        }

        /// <summary>
        /// Whether the logged-on user administers the rights and nothing else.
        /// </summary>
        public static bool IsPolicyAdminOnly
        {
            get { return GetIamRole(false).Effective() == IamRole.PolicyAdmin; }
        }

        /// <summary>
        /// Whether the logged-on user is an IAM user without any role.
        /// </summary>
        public static bool IsIamUserOnly()
        {
            return GetIamRole(false).Effective() == IamRole.None;
        }

        public static bool ValidateContainer(string container)
        {
            return DirectoryHas(null, "(distinguishedName=" + Regex.Replace(container, @"[\\*()\0]", m => "\\" + ((int)m.Value[0]).ToString("x2")) + ")");
        }

        public static bool ServiceConnectionPointAvailable
        {
            get
            {
                var credential = DirectoryCredential;
                using (var rootDse = new DirectoryEntry("LDAP://" + credential.Domain + "/RootDSE", credential.UserName, credential.Password))
                {
                    return DirectoryHas((string)rootDse.Properties["configurationNamingContext"].Value, "(&(objectClass=serviceConnectionPoint)(keywords=77378F46-2C66-4aa9-A6A6-3E7A48B19596))");
                }
            }
        }

        /// <summary>
        /// The version of the PowerShell engine in the registry (key 3 from version 3 on, key 1 before).
        /// </summary>
        public static PowerShellVersion InstalledPowerShellVersion
        {
            get
            {
                var version = new[] { "3", "1" }.Select(key => Registry.GetValue(
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\PowerShell\" + key + @"\PowerShellEngine", "PowerShellVersion", null) as string)
                    .FirstOrDefault(v => v != null);
                return version == null ? PowerShellVersion.NONE : (PowerShellVersion)int.Parse(version.Split('.')[0]);
            }
        }

        /// <summary>
        /// Whether the Nuko provider's policy grants the allow logic.
        /// </summary>
        public static bool IsAllowLogicAvailable(IdentityProviderInfo nukoProvider)
        {
            return nukoProvider?.ProviderSpecificData?.ProviderPolicy?.PolicyAssertions?.Any(assertion => assertion.Name == "AllowLogic" && System.Convert.ToBoolean(assertion.Value)) == true;
        }

        /// <summary>
        /// The name without the backslashes that escape its special characters ("Muster\, Anna" gives "Muster, Anna").
        /// </summary>
        public static string RemoveMaskFromDistinguishedName(string distinguishedName)
        {
            return Regex.Replace(distinguishedName, @"\\([,+""\\<>;=# ])", "$1");
        }

        /// <summary>
        /// Whether the directory holds an object of the filter below the distinguished name (the domain for null).
        /// </summary>
        private static bool DirectoryHas(string baseDistinguishedName, string filter)
        {
            var credential = DirectoryCredential;
            using (var root = new DirectoryEntry("LDAP://" + credential.Domain + (baseDistinguishedName == null ? string.Empty : "/" + baseDistinguishedName), credential.UserName, credential.Password))
            using (var searcher = new DirectorySearcher(root, filter))
            {
                return searcher.FindOne() != null;
            }
        }
    }
}
