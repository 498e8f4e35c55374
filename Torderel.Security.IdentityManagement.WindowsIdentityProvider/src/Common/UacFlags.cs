/*
 * Lists the userAccountControl bits the provider reads.
 */
namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common
{
    public enum UacFlags
    {
        ACCOUNTDISABLE = 0x2,
        PASSWD_CANT_CHANGE = 0x40,
        DONT_EXPIRE_PASSWD = 0x10000
    }
}
