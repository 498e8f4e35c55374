/*
 * Stand-in for the host framework's authorization service.
 */
namespace Torderel.Framework.Security.Authorization
{
    public interface IAuthorizationService
    {
        bool IsAllowed(ResourceInfo resourceInfo);
    }
}
