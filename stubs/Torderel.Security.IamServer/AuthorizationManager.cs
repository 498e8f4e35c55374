/*
 * Stand-in for the policy-management plug-in (Torderel.Security.AccessManagement.PolicyManagement),
 * the IAM/policy server's client part that the IAM connector loads when component B0000476 is
 * installed: it registers the authorization manager.
 */
using Torderel.Framework.PlugInModel;
using Torderel.Framework.Security.Authorization;

namespace Torderel.Security.IamServer
{
    [Service(typeof(IAuthorizationManager))]
    public class AuthorizationManager : IAuthorizationManager
    {
    }
}
