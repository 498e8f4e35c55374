/*
 * The major version of the PowerShell installed; NONE when there is none.
 */
namespace Torderel.Security.IdentityManagement
{
    public enum PowerShellVersion
    {
        NONE,
        V1,
        V2,
        V3,
        V4,
        V5
    }
}
