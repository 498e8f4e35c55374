/*
 * Answers about the IAM environment for code that has no configuration manager at hand: the host's
 * current configuration is asked.
 */
using Torderel.Framework.ConfigurationModel;
using Torderel.Security.Iam.InternalContracts;

namespace Torderel.Security.IdentityManagement
{
    public static class Utils
    {
        /// <summary>
        /// Whether the central policy management of IAM is active.
        /// </summary>
        public static bool PolicyManagementActive()
        {
            return new IamEnvironment(XmlConfigurationManager.Current).PolicyManagementActive();
        }
    }
}
