/*
 * Holds the attribute and parameter names the provider passes as strings when reading directory
 * objects and building mailbox requests, so every caller spells a key the same way. The values are
 * exact, case-sensitive text and differ between the two classes, for example distinguishedName
 * here and DistinguishedName for mailboxes.
 */
namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.Constants
{
    /// <summary>
    /// shared Ad constants
    /// </summary>
    internal class AdObjectsConstants
    {
        internal const string ObjectCategory = "objectCategory";
        internal const string ObjectClass = "objectClass";
        internal const string ConfigurationNamingContext = "configurationNamingContext";
        internal const string AdsPath = "adspath";
        internal const string DistinguishedName = "distinguishedName";
        internal const string Name = "Name";
        internal const string Sid = "objectSid";
        internal const string Computer = "Computer";
        internal const string MemberOf = "memberOf";
    }

    /// <summary>
    /// Mailbox constants
    /// </summary>
    internal class MailBoxConstants
    {
        /// <summary>
        /// Names from Identity through SamAccountName are spelled in PascalCase, unlike the
        /// directory-style attributes further down.
        /// </summary>
        internal const string Identity = "Identity";
        internal const string Password = "Password";
        internal const string Name = "Name";
        internal const string DisplayName = "DisplayName";
        internal const string Database = "Database";
        internal const string EmailAddresses = "EmailAddresses";
        internal const string OrganizationalUnit = "OrganizationalUnit";
        internal const string PrimarySmtpAddress = "PrimarySmtpAddress";
        internal const string ResetPasswordOnNextLogon = "ResetPasswordOnNextLogon";
        internal const string SamAccountName = "SamAccountName";

        internal const string EmailAddressPolicyEnabled = "EmailAddressPolicyEnabled";
        internal const string ProhibitSendQuota = "ProhibitSendQuota";
        internal const string ProhibitSendReceiveQuota = "ProhibitSendReceiveQuota";
        internal const string UseDatabaseQuotaDefaults = "UseDatabaseQuotaDefaults";
        internal const string IssueWarningQuota = "IssueWarningQuota";
        internal const string FirstName = "FirstName";
        internal const string LastName = "LastName";
        internal const string Phone = "Phone";

        /// <summary>
        /// From here on the names mix PascalCase and directory-style casing such as homeMDB. The
        /// constant's value, not its identifier, gives the exact spelling to send.
        /// </summary>
        internal const string Guid = "Guid";
        internal const string DistinguishedName = "DistinguishedName";
        internal const string HomeMta = "homeMTA";
        internal const string HomeMtb = "homeMTB";
        /// <summary>
        /// homeMDB and msExchHomeServerName are the same keys that ListAdUserSortComparer switches
        /// on, so a sort request can reuse these constants.
        /// </summary>
        internal const string HomeMdb = "homeMDB";
        internal const string MsExchHomeServerName = "msExchHomeServerName";
        internal const string MsExchowningServer = "msExchowningServer";
        internal const string MsExchMasterServerorAvailabilityGroup = "msExchMasterServerorAvailabilityGroup";
        internal const string LegacyExchangeDn = "legacyExchangeDn";
    }
}
