/*
 * Stand-in for the host framework's authorization manager, which the policy-management plug-in
 * registers.
 */
namespace Torderel.Framework.Security.Authorization
{
    public interface IAuthorizationManager
    {
    }
}
