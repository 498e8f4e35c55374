/*
 * Stand-in for the host framework's effect of a rule: whether it permits or denies.
 */
namespace Torderel.Framework.Security.Authorization
{
    public enum Effect
    {
        Permit,
        Deny
    }
}
