/*
 * Stand-in for the host framework's activity state of an identity: active or deactivated.
 */
namespace Torderel.Framework.Security.IdentityManagement
{
    public enum ActivityState
    {
        Activate,
        Deactivate
    }
}
