/*
 * Stand-in for the host's authorization service: a resource is allowed when the settings give the
 * logged-on user (LogOnUser) its right (Users/User/Rights, separated by blanks).
 */
using System.Linq;
using Torderel.Framework.ConfigurationModel;

namespace Torderel.Framework.Security.Authorization
{
    public class AuthorizationService : IAuthorizationService
    {
        private readonly IConfigurationManager configurationManager;

        public AuthorizationService(IConfigurationManager configurationManager)
        {
            this.configurationManager = configurationManager;
        }

        public bool IsAllowed(ResourceInfo resourceInfo)
        {
            string rights = this.configurationManager.GetSetting("Users/User[Name=/*/LogOnUser]/Rights") ?? string.Empty;
            return rights.Split(' ').Contains(resourceInfo.ComponentId);
        }
    }
}
