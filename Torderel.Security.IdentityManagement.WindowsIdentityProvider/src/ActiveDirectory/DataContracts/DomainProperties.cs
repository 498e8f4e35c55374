/*
 * Plain data holders for directory information. They cover a domain's names, GUID, SID and
 * distinguished name; a domain password policy as raw values plus one boolean per policy flag; an
 * Exchange mailbox database; and a user's Exchange mailbox settings. Most setters are internal, so
 * code in this assembly fills the objects and other assemblies only read them.
 * AdPasswordPolicy.AttributeNames holds the directory attribute names for the policy and the bit
 * masks that match its boolean flags. ExchangeMailBox is the one type with behaviour: it copies
 * mailbox values from an AdUser.
 */
using System;
using System.DirectoryServices;
using System.Security.Principal;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts
{
    /// <summary>
    /// Every property has a public getter and an internal setter. Unset values stay null, or
    /// Guid.Empty for Guid.
    /// </summary>
    public class DomainProperties
    {

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; internal set; }

        /// <summary>
        /// Gets the name of the parent.
        /// </summary>
        /// <value>
        /// The name of the parent.
        /// </value>
        public string ParentName { get; internal set; }

        /// <summary>
        /// Gets the name of the root domain.
        /// </summary>
        /// <value>
        /// The name of the root domain.
        /// </value>
        public string RootDomain { get; internal set; }

        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public Guid Guid { get; internal set; }

        /// <summary>
        /// Gets the SID.
        /// </summary>
        /// <value>
        /// The SID.
        /// </value>
        public SecurityIdentifier Sid { get; internal set; }

        /// <summary>
        /// Gets the distinguished name.
        /// </summary>
        /// <value>
        /// The distinguished name.
        /// </value>
        public string DistinguishedName { get; internal set; } 
    }

    /// <summary>
    /// Ages are held as long and lengths as int, in raw form. PwdProperties holds the whole flag
    /// word, while the six Is... properties hold one flag each. The class itself does not tie the
    /// booleans to PwdProperties, so whoever fills it must set both from the same value.
    /// </summary>
    public class AdPasswordPolicy
    {
        /// <summary>
        /// Gets the maximum password age.
        /// </summary>
        /// <value>
        /// The maximum PWD age.
        /// </value>
        public long MaxPwdAge { get; internal set; }

        /// <summary>
        /// Gets the minimum password age.
        /// </summary>
        /// <value>
        /// The minimum PWD age.
        /// </value>
        public long MinPwdAge { get; internal set; }

        /// <summary>
        /// Gets the minimum PWD length.
        /// </summary>
        /// <value>
        /// The minimum PWD length.
        /// </value>
        public int MinPwdLength { get; internal set; }

        /// <summary>
        /// Gets the length of the PWD hist.
        /// </summary>
        /// <value>
        /// The length of the PWD hist.
        /// </value>
        public int PwdHistoryLength { get; internal set; }

        /// <summary>
        /// Gets the PWD properties (flags).

                //pwdProperties flags 0 or combination of these flags
                //ULONG DOMAIN_PASSWORD_COMPLEX = 1 = pwd complexity enabled
                //ULONG DOMAIN_PASSWORD_NO_ANON_CHANGE = 2
                //ULONG DOMAIN_PASSWORD_NO_CLEAR_CHANGE = 4
                //ULONG DOMAIN_LOCKOUT_ADMINS = 8
                //ULONG DOMAIN_PASSWORD_STORE_CLEARTEXT = 16
                //ULONG DOMAIN_REFUSE_PASSWORD_CHANGE = 32 
        /// </summary>
        /// <value>
        /// The PWD properties.
        /// </value>
        public int PwdProperties { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this instance is domain password complex.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is domain password complex; otherwise, <c>false</c>.
        /// </value>
        public bool IsDomainPasswordComplex { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this instance is domain password no anon change.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is domain password no anon change; otherwise, <c>false</c>.
        /// </value>
        public bool IsDomainPasswordNoAnonChange { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this instance is domain password no clear change.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is domain password no clear change; otherwise, <c>false</c>.
        /// </value>
        public bool IsDomainPasswordNoClearChange { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this instance is domain lockout administrators.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is domain lockout administrators; otherwise, <c>false</c>.
        /// </value>
        public bool IsDomainLockoutAdmins { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this instance is domain password store cleartext.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is domain password store cleartext; otherwise, <c>false</c>.
        /// </value>
        public bool IsDomainPasswordStoreCleartext { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this instance is domain refuse password change.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is domain refuse password change; otherwise, <c>false</c>.
        /// </value>
        public bool IsDomainRefusePasswordChange { get; internal set; }

        /// <summary>
        /// Directory attribute names to request for the policy, plus the masks for pwdProperties.
        /// The attribute names start lower-case, unlike the property names.
        /// </summary>
        internal class AttributeNames
        {
            /// <summary>
            /// minPwdAge and maxPwdAge map to the long properties; minPwdLength, pwdHistoryLength
            /// and pwdProperties map to int properties.
            /// </summary>
            internal const string MinPwdAge = "minPwdAge";
            internal const string MaxPwdAge = "maxPwdAge";
            internal const string MinPwdLength = "minPwdLength";
            internal const string PwdHistoryLength = "pwdHistoryLength";
            internal const string PwdProperties = "pwdProperties";
            /// <summary>
            /// Each mask is a single bit, so a flag is present when PwdProperties AND the mask is
            /// nonzero. For 17, only 0x1 and 0x10 match, i.e. complexity and cleartext storage.
            /// </summary>
            internal const int DomainPasswordComplex = 0x1;
            internal const int DomainPasswordStoreCleartext = 0x10;
            internal const int DomainPasswordNoAnonChange = 0x2;
            internal const int DomainPasswordNoClearChange = 0x4;
            internal const int DomainLockoutAdmins = 0x8;
            /// <summary>
            /// The six masks together cover 0x3F, so any pwdProperties value from 0 to 63 is fully
            /// described by the six booleans, and higher bits have no boolean here.
            /// </summary>
            internal const int DomainRefusePasswordChange = 0x20;
        }
    }

    /// <summary>
    /// ExchangeDatabase
    /// </summary>
    public class ExchangeDatabase
    {
        /// <summary>
        /// Gets the home mailbox.
        /// </summary>
        /// <value>
        /// The home mailbox.
        /// </value>
        public string HomeMailbox { get; internal set; }

        /// <summary>
        /// Gets the mailbox database distinguished name.
        /// </summary>
        /// <value>
        /// The mailbox database distinguished name.
        /// </value>
        public string MailboxDbDistinguishedName { get; internal set; }

        /// <summary>
        /// Gets the name of the mailbox database.
        /// </summary>
        /// <value>
        /// The name of the mailbox database.
        /// </value>
        public string MailboxDbName { get; internal set; }

        /// <summary>
        /// Gets the name of the email server.
        /// </summary>
        /// <value>
        /// The name of the email server.
        /// </value>
        public string EmailServerName { get; internal set; }

        /// <summary>
        /// Gets the email server ad path.
        /// </summary>
        /// <value>
        /// The email server ad path.
        /// </value>
        public string EmailServerAdPath { get; internal set; }
        /// <summary>
        /// These three have internal getters as well as setters, so they are not visible outside
        /// the assembly and are not part of the public shape of the class.
        /// </summary>
        internal string MsExchOwningServer { get; set; }
        internal string MsExchMasterServerOrAvailabilityGroup { get; set; }
        internal string LegacyExchangeDn { get; set; }
    }

    /// <summary>
    /// Exchangemailbox.
    /// </summary>
    public class ExchangeMailBox
    {
        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        /// <value>
        /// The email address.
        /// </value>
        public string Emailaddress { get; set; }

        /// <summary>
        /// Gets or sets the name of the exchange server.
        /// </summary>
        /// <value>
        /// The name of the exchange server.
        /// </value>
        public string ExchangeServerName { get; set; }

        /// <summary>
        /// Gets or sets the name of the mail box database.
        /// </summary>
        /// <value>
        /// The name of the mail box database.
        /// </value>
        public string MailBoxDatabaseName { get; set; }

        /// <summary>
        /// Gets or sets the user object guid.
        /// </summary>
        /// <value>
        /// The user object guid.
        /// </value>
        public Guid UserObjectGuid { get; set; }

        /// <summary>
        /// Gets or sets the use database quota defaults.
        /// </summary>
        /// <value>
        /// The use database quota defaults.
        /// </value>
        public bool? UseDatabaseQuotaDefaults { get; set; }
        /// <summary>
        /// Gets or sets the prohibit send quota.
        /// </summary>
        /// <value>
        /// The prohibit send quota.
        /// </value>
        public int? ProhibitSendQuota { get; set; }
        /// <summary>
        /// Gets or sets the prohibit send receive quota.
        /// </summary>
        /// <value>
        /// The prohibit send receive quota.
        /// </value>
        public int? ProhibitSendReceiveQuota { get; set; }
        /// <summary>
        /// Gets or sets the issue warning quota.
        /// </summary>
        /// <value>
        /// The issue warning quota.
        /// </value>
        public int? IssueWarningQuota { get; set; }

        /// <summary>
        /// Sets the exchange mail box users properties.
        /// </summary>
        /// <param name="aduser">The aduser.</param>
        public void SetExchangeMailBoxUsersProperties(AdUser aduser)
        {
            // Copies values from aduser. A null aduser throws NullReferenceException on this first
            // read, before any property is set.
            Emailaddress =  aduser.Emailaddress;
            ExchangeServerName = aduser.ExchangeServerName;
            MailBoxDatabaseName = aduser.MailBoxDatabaseName;
            // UserObjectGuid takes the user's Guid, linking the mailbox to the directory object.
            UserObjectGuid = aduser.Guid;
            // The names differ between the two sides: UseDatabaseQuotaDefaults comes from
            // DefaultConfigExch, IssueWarningQuota from MdbStorageQuotaExch, ProhibitSendQuota
            // from MdbOverQuotaLimitExch, and ProhibitSendReceiveQuota from
            // MdbOverHardQuotaLimitExch. Renaming either side must keep this pairing.
            UseDatabaseQuotaDefaults = aduser.DefaultConfigExch;
            IssueWarningQuota = aduser.MdbStorageQuotaExch;
            ProhibitSendQuota = aduser.MdbOverQuotaLimitExch;
            ProhibitSendReceiveQuota = aduser.MdbOverHardQuotaLimitExch;
        }
    }
}
