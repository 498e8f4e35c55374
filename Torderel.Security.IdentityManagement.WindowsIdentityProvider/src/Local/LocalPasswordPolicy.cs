/*
 * Holds the machine's password policy as WMI reports it: complexity, clear-text storage, the
 * minimum and maximum age in days, the minimum length and the history size.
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
