/*
 * Written for the missing product type: the machine's password policy as reported by WMI.
 */
namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Local
{
    public class LocalPasswordPolicy
    {
        public bool ClearTextPassword { get; set; }

        public bool PasswordComplexity { get; set; }

        /// <summary>
        /// Days.
        /// </summary>
        public uint MaximumPasswordAge { get; set; }

        /// <summary>
        /// Days.
        /// </summary>
        public uint MinimumPasswordAge { get; set; }

        public uint MinimumPasswordLength { get; set; }

        public uint PasswordHistorySize { get; set; }
    }
}
