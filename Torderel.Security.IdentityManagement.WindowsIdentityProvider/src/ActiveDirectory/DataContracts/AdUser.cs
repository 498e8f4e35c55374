/*
 * Builds a user record from one of four directory sources: an ADSI search result, an LDAP protocol
 * search entry, a bound directory entry, or a shell object returned by a mailbox cmdlet. Each
 * reader walks the attribute names it was handed and matches them against the AttributeNames
 * constants, or against cmdlet property names for the shell path. It copies the first value into a
 * property, or every value for proxy addresses. The user account control value is split into
 * Enabled, Usercannotchangepassword and PasswordNeverExpires. After the loop, the directory
 * readers combine a zero password-last-set value with PasswordNeverExpires to set
 * PasswordMustBeChangedNextLogon. Group membership is kept in a private list that callers fill and
 * trim through the group methods.
 */
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.Comparer;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Management.Automation;
using System.Security.Principal;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;

/// <summary>
/// An AD user.
/// </summary>
public class AdUser
{
    /// <summary>
    /// Attribute names of active directory.
    /// </summary>
    internal static class AttributeNames
    {
        /// <summary>
        /// The first Givenname.
        /// </summary>
        internal const string GivenName = "givenName";

        /// <summary>
        /// The last Givenname / surname.
        /// </summary>
        internal const string Surname = "sn";

        /// <summary>
        /// The display name.
        /// </summary>
        internal const string DisplayName = "displayName";

        /// <summary>
        /// The password attribute.
        /// </summary>
        internal const string Password = "Password";

        /// <summary>
        /// Attribute for the login name (new format), without domain prefix.
        /// </summary>
        internal const string SamAccountName = "sAMAccountName";

        /// <summary>
        /// Voicetelepone number.
        /// </summary>
        internal const string VoicetelephoneNumber = "telephoneNumber";

        /// <summary>
        /// The sid attribute name.
        /// </summary>
        internal const string Sid = "objectSid";

        /// <summary>
        /// The attribute of the ObjectGuid.
        /// </summary>
        internal const string ObjectGuid = "objectGUID";

        /// <summary>
        /// The description attribute.
        /// </summary>
        internal const string Description = "description";

        /// <summary>
        ///  The script path attribute.
        /// </summary>
        internal const string ScriptPath = "scriptPath";

        /// <summary>
        ///  The email address attribute.
        /// </summary>
        internal const string EmailAddress = "mail";

        /// <summary>
        /// The password last set attribute.
        /// </summary>
        internal const string PasswordLastSet = "pwdLastSet";

        /// <summary>
        /// The user accound control attribute.
        /// </summary>
        internal const string UserAccountControl = "userAccountControl";

        /// <summary>
        /// The primary group id.
        /// </summary>
        internal const string PrimaryGroupID = "primaryGroupID";

        /// <summary>
        /// The proxy addresses.
        /// </summary>
        internal const string ProxyAddresses = "proxyAddresses";

        /// <summary>
        /// The member of attribute.
        /// </summary>
        internal const string MemberOf = "memberOf";

        /// <summary>
        /// The Mdb uses default.
        /// </summary>
        internal const string MdbUseDefault = "mDBUseDefaults";

        /// <summary>
        /// The Mdb storate Quota.
        /// </summary>
        internal const string MdbStorageQuota = "mDBStorageQuota";

        /// <summary>
        /// The Mdb Over Quota Limit.
        /// </summary>
        internal const string MdbOverQuotaLimit = "mDBOverQuotaLimit";

        /// <summary>
        /// The mdb over hard quota limit.
        /// </summary>
        internal const string MdbOverHardQuotaLimit = "mDBOverHardQuotaLimit";

        /// <summary>
        /// The home Mdb.
        /// </summary>
        internal const string HomeMdb = "homeMDB";

        /// <summary>
        /// The Exchange home server name.
        /// </summary>
        internal const string MsExchHomeServerName = "msExchHomeServerName";

        /// <summary>
        /// The user cannot change password attribute.
        /// </summary>
        internal const string UserCannotChangePassword = "UserCannotChangePassword";

        /// <summary>
        /// The password never expires attribute.
        /// </summary>
        internal const string PasswordNeverExpires = "PasswordNeverExpires";

        /// <summary>
        /// The enabled attribute.
        /// </summary>
        internal const string Enabled = "Enabled";

        /// <summary>
        /// The user principal name.
        /// </summary>
        internal const string UserPrincipalName = "userPrincipalName";

        /// <summary>
        /// The token groups.
        /// </summary>
        internal const string TokenGroups = "tokenGroups";

        /// <summary>
        /// The distinguished name.
        /// </summary>
        internal const string DistinguishedName = "distinguishedname";
    }

    /// <summary>
    /// Raw proxy address values in source order. This stays null until a reader meets
    /// proxyAddresses, or EmailAddresses on the shell path. Each such read replaces the whole array
    /// rather than merging with it. GetProxyAddresses and SetProxyAddresses hand out and store this
    /// same array reference.
    /// </summary>
    private object[] proxyAddresses;
    /// <summary>
    /// Backing list for Groups and the group methods. It starts empty and keeps insertion order.
    /// Duplicates stay in it until GroupsDistinct runs, or until AddGroup is called with
    /// isDistinct. The Groups setter and GroupsDistinct replace the list object instead of editing
    /// it.
    /// </summary>
    private List<AdGroup> groups = new List<AdGroup>();

    /// <summary>
    /// The AD attributes to read.
    /// </summary>
    [Flags]
    public enum Attributes
    {
        /// <summary>
        /// The object guid.
        /// </summary>
        [StringValue(AttributeNames.ObjectGuid)]
        ObjectGuid = 0x1,

        /// <summary>
        /// The SID.
        /// </summary>
        [StringValue(AttributeNames.Sid)]
        Sid = 0x2,

        /// <summary>
        /// The sam account name.
        /// </summary>
        [StringValue(AttributeNames.SamAccountName)]
        SamAccountName = 0x4,

        /// <summary>
        /// The first name.
        /// </summary>
        [StringValue(AttributeNames.GivenName)]
        GivenName = 0x8,

        /// <summary>
        /// The last name.
        /// </summary>
        [StringValue(AttributeNames.Surname)]
        Surname = 0x10,

        /// <summary>
        /// The display Name.
        /// </summary>
        [StringValue(AttributeNames.DisplayName)]
        DisplayName = 0x20,

        /// <summary>
        /// The description.
        /// </summary>
        [StringValue(AttributeNames.Description)]
        Description = 0x40,

        /// <summary>
        /// The scriptpath.
        /// </summary>
        [StringValue(AttributeNames.ScriptPath)]
        ScriptPath = 0x80,

        /// <summary>
        /// The phone number.
        /// </summary>
        [StringValue(AttributeNames.VoicetelephoneNumber)]
        Phone = 0x100,

        /// <summary>
        /// The email address.
        /// </summary>
        [StringValue(AttributeNames.EmailAddress)]
        EmailAddress = 0x200,

        /// <summary>
        /// Last password set.
        /// </summary>
        [StringValue(AttributeNames.PasswordLastSet)]
        PasswordLastSet = 0x400,

        /// <summary>
        /// The primary group id.
        /// </summary>
        /// <remarks>
        /// Default group id is "513" (domain users).
        /// </remarks>
        [StringValue(AttributeNames.PrimaryGroupID)]
        PrimaryGroupID = 0x800,

        /// <summary>
        /// The member of attribute (can also be read with UserPrincipal.GetAuthorizationGroups()).
        /// </summary>
        [StringValue(AttributeNames.MemberOf)]
        MemberOf = 0x1000,

        /// <summary>
        /// The mdb use defaults.
        /// </summary>
        [StringValue(AttributeNames.MdbUseDefault)]
        MdbUseDefault = 0x2000,

        /// <summary>
        /// The mdb storage quota.
        /// </summary>
        [StringValue(AttributeNames.MdbStorageQuota)]
        MdbStorageQuota = 0x4000,

        /// <summary>
        /// The mbd over quota limit.
        /// </summary>
        [StringValue(AttributeNames.MdbOverQuotaLimit)]
        MdbOverQuotaLimit = 0x8000,

        /// <summary>
        /// The mdb over hard quota limit.
        /// </summary>
        [StringValue(AttributeNames.MdbOverHardQuotaLimit)]
        MdbOverHardQuotaLimit = 0x10000,

        /// <summary>
        /// The users home mdb.
        /// </summary>
        [StringValue(AttributeNames.HomeMdb)]
        HomeMdb = 0x20000,

        /// <summary>
        /// The server name of exchange.
        /// </summary>
        [StringValue(AttributeNames.MsExchHomeServerName)]
        MsExchHomeServerName = 0x40000,

        /// <summary>
        /// The user account control.
        /// </summary>
        [StringValue(AttributeNames.UserAccountControl)]
        UserAccountControl = 0x80000,

        /// <summary>
        /// The proxy addresses attribute.
        /// </summary>
        [StringValue(AttributeNames.ProxyAddresses)]
        ProxyAddresses = 0x100000,

        /// <summary>
        /// User cannot change password attribute.
        /// </summary>
        [StringValue(AttributeNames.UserCannotChangePassword)]
        UserCannotChangePassword = 0x200000,

        /// <summary>
        /// Password never expires attribute.
        /// </summary>
        [StringValue(AttributeNames.PasswordNeverExpires)]
        PasswordNeverExpires = 0x400000,

        /// <summary>
        /// Account is enabled.
        /// </summary>
        [StringValue(AttributeNames.UserAccountControl)]
        Enabled = 0x800000,

        /// <summary>
        /// The parent container of the user.
        /// </summary>
        ParentContainer = 0x1000000,

        /// <summary>
        /// The distinguishedname.
        /// </summary>
        [StringValue(AttributeNames.DistinguishedName)]
        DistinguishedName = 0x2000000,

        /// <summary>
        /// The all.
        /// </summary>
        All = 0x7fffffff
    }

    /// <summary>
    /// Initializes a new instance of the AdUser class.
    /// </summary>
    public AdUser()
    {
    }

    /// <summary>
    /// Initializes a new instance of the AdUser class.
    /// Used by the ADUserDescriptorManager.
    /// </summary>
    public AdUser(SearchResult searchResult)
    {
        // Unlike GetAdUser(SearchResult), which returns an empty user when Properties or
        // PropertyNames is null, the constructor throws for a null result or for missing property
        // data. Callers therefore get either a filled record or an exception.
        if (searchResult == null)
        {
            throw new ArgumentNullException(nameof(searchResult));
        }

        if (searchResult.Properties == null)
        {
            throw new ArgumentException(nameof(searchResult.Properties));
        }

        if (searchResult.Properties.PropertyNames == null)
        {
            throw new ArgumentException(nameof(searchResult.Properties.PropertyNames));
        }

        // Each returned name is matched case-insensitively against the constants. Names with no
        // branch, such as memberOf, userPrincipalName or distinguishedname, are skipped. Every
        // branch checks Count > 0 first. An empty value collection therefore leaves its property
        // at the default: null for strings and nullables, Guid.Empty for Guid, and 0 for
        // UserAccountControl.
        foreach (string propertyName in searchResult.Properties.PropertyNames)
        {
            if (string.Equals(propertyName, AttributeNames.Description, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.Description].Count > 0)
                {
                    // Only the first value is taken. If the attribute holds several values, the
                    // later ones are dropped.
                    Description = (string)searchResult.Properties[AttributeNames.Description][0];
                }
            }
            else if (string.Equals(propertyName, AttributeNames.DisplayName, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.DisplayName].Count > 0)
                {
                    Displayname = (string)searchResult.Properties[AttributeNames.DisplayName][0];
                }
            }
            else if (string.Equals(propertyName, AttributeNames.EmailAddress, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.EmailAddress].Count > 0)
                {
                    Emailaddress = (string)searchResult.Properties[AttributeNames.EmailAddress][0];
                }
            }
            else if (string.Equals(propertyName, AttributeNames.GivenName, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.GivenName].Count > 0)
                {
                    Givenname = (string)searchResult.Properties[AttributeNames.GivenName][0];
                }
            }
            else if (string.Equals(propertyName, AttributeNames.ObjectGuid, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.ObjectGuid].Count > 0)
                {
                    // The value must arrive as a byte array, and the Guid constructor accepts
                    // exactly 16 bytes. Any other length throws ArgumentException and aborts the
                    // whole constructor.
                    byte[] guidValue = (byte[])searchResult.Properties[AttributeNames.ObjectGuid][0];
                    Guid = new Guid(guidValue);
                }
            }
            else if (string.Equals(propertyName, AttributeNames.PasswordLastSet, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.PasswordLastSet].Count > 0)
                {
                    // This is a direct unboxing cast, so the search must return pwdLastSet as a
                    // boxed Int64. A stored 0 is what later sets PasswordMustBeChangedNextLogon.
                    Lastpasswordset = (long)searchResult.Properties[AttributeNames.PasswordLastSet][0];
                }
            }
            else if (string.Equals(propertyName, AttributeNames.PrimaryGroupID, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.PrimaryGroupID].Count > 0)
                {
                    // The direct unboxing cast requires the value to be a boxed Int32. For
                    // example, a stored 513 becomes PrimaryGroupId 513.
                    PrimaryGroupId = (int)searchResult.Properties[AttributeNames.PrimaryGroupID][0];
                }
            }
            else if (string.Equals(propertyName, AttributeNames.ProxyAddresses, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.ProxyAddresses].Count > 0)
                {
                    // All values are copied in their returned order into a fresh array, replacing
                    // any earlier array. For example, three addresses give a three-element array
                    // with the same order.
                    int count = searchResult.Properties[AttributeNames.ProxyAddresses].Count;
                    proxyAddresses = new object[count];
                    for (int i = 0; i < count; i++)
                    {
                        proxyAddresses[i] = searchResult.Properties[AttributeNames.ProxyAddresses][i];
                    }
                }
            }
            else if (string.Equals(propertyName, AttributeNames.ScriptPath, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.ScriptPath].Count > 0)
                {
                    Scriptpath = (string)searchResult.Properties[AttributeNames.ScriptPath][0];
                }
            }
            else if (string.Equals(propertyName, AttributeNames.Sid, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.Sid].Count > 0)
                {
                    byte[] sidbytes = (byte[])searchResult.Properties[AttributeNames.Sid][0];
                    // The binary SID starts at the first byte of the value, hence the offset 0.
                    Sid = new SecurityIdentifier(sidbytes, 0);
                }
            }
            else if (string.Equals(propertyName, AttributeNames.SamAccountName, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.SamAccountName].Count > 0)
                {
                    Samaccountname = (string)searchResult.Properties[AttributeNames.SamAccountName][0];
                }
            }
            else if (string.Equals(propertyName, AttributeNames.Surname, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.Surname].Count > 0)
                {
                    Surname = (string)searchResult.Properties[AttributeNames.Surname][0];
                }
            }
            else if (string.Equals(propertyName, AttributeNames.UserAccountControl, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.UserAccountControl].Count > 0)
                {
                    // All three account flags come from this one integer by bitwise AND against
                    // UacFlags members. For example, a value carrying only the disable bit gives
                    // Enabled false, Usercannotchangepassword false and PasswordNeverExpires
                    // false. When userAccountControl is not returned, all three stay null. The
                    // password check after the loop then cannot fire.
                    UserAccountControl = (int)searchResult.Properties[AttributeNames.UserAccountControl][0];
                    // The test is written as "<= 0" so that Enabled is true exactly when the
                    // disable bit is clear.
                    Enabled = (UserAccountControl & (int)UacFlags.ACCOUNTDISABLE) <= 0;
                    Usercannotchangepassword = (UserAccountControl & (int)UacFlags.PASSWD_CANT_CHANGE) > 0;
                    PasswordNeverExpires = (UserAccountControl & (int)UacFlags.DONT_EXPIRE_PASSWD) > 0;
                }
            }
            else if (string.Equals(propertyName, AttributeNames.VoicetelephoneNumber, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.VoicetelephoneNumber].Count > 0)
                {
                    Voicetelephonenumber = (string)searchResult.Properties[AttributeNames.VoicetelephoneNumber][0];
                }
            }
            else if (string.Equals(propertyName, AttributeNames.MdbUseDefault, StringComparison.OrdinalIgnoreCase))
            {
                // The collection is tested for null and then for Count. The value is read only
                // when both checks pass.
                if (searchResult.Properties[AttributeNames.MdbUseDefault] != null)
                {
                    if (searchResult.Properties[AttributeNames.MdbUseDefault].Count > 0)
                    {
                        // The unboxing cast requires a boolean value. Any other type throws
                        // InvalidCastException.
                        DefaultConfigExch = (bool)searchResult.Properties[AttributeNames.MdbUseDefault][0];
                    }
                }
            }
            else if (string.Equals(propertyName, AttributeNames.MdbStorageQuota, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.MdbStorageQuota] != null)
                {
                    if (searchResult.Properties[AttributeNames.MdbStorageQuota].Count > 0)
                    {
                        MdbStorageQuotaExch = (int)searchResult.Properties[AttributeNames.MdbStorageQuota][0];
                    }
                }
            }
            else if (string.Equals(propertyName, AttributeNames.MdbOverQuotaLimit, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.MdbOverQuotaLimit] != null)
                {
                    if (searchResult.Properties[AttributeNames.MdbOverQuotaLimit].Count > 0)
                    {
                        MdbOverQuotaLimitExch = (int)searchResult.Properties[AttributeNames.MdbOverQuotaLimit][0];
                    }
                }
            }
            else if (string.Equals(propertyName, AttributeNames.MdbOverHardQuotaLimit, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.MdbOverHardQuotaLimit] != null)
                {
                    if (searchResult.Properties[AttributeNames.MdbOverHardQuotaLimit].Count > 0)
                    {
                        MdbOverHardQuotaLimitExch = (int)searchResult.Properties[AttributeNames.MdbOverHardQuotaLimit][0];
                    }
                }
            }
            else if (string.Equals(propertyName, AttributeNames.MsExchHomeServerName, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.MsExchHomeServerName] != null)
                {
                    if (searchResult.Properties[AttributeNames.MsExchHomeServerName].Count > 0)
                    {
                        // Only the server name derived by the GetAdExchServerName string
                        // extension is kept; MailboxDbDistinguishedName is set by the homeMDB branch.
                        string homeServerName = (string)searchResult.Properties[AttributeNames.MsExchHomeServerName][0];
                        ExchangeServerName = homeServerName.GetAdExchServerName();
                    }
                }
            }
            else if (string.Equals(propertyName, AttributeNames.HomeMdb, StringComparison.OrdinalIgnoreCase))
            {
                if (searchResult.Properties[AttributeNames.HomeMdb] != null)
                {
                    if (searchResult.Properties[AttributeNames.HomeMdb].Count > 0)
                    {
                        // The homeMDB value is stored and feeds MailBoxDatabaseName through the
                        // GetAdExchDbName extension.
                        MailboxDbDistinguishedName = (string)searchResult.Properties[AttributeNames.HomeMdb][0];
                        MailBoxDatabaseName = MailboxDbDistinguishedName.GetAdExchDbName();
                    }
                }
            }
        }

        // a password that was never set and does not expire-exempt must be changed at the next logon
        if (Lastpasswordset == 0 && PasswordNeverExpires == false)
        {
            // The check runs after the loop, so the order in which pwdLastSet and
            // userAccountControl arrive does not matter. The comparisons are lifted, so a null
            // Lastpasswordset or a null PasswordNeverExpires makes the condition false and leaves
            // the flag null. For example, pwdLastSet 0 with the never-expire bit clear gives true.
            // The same pwdLastSet with the bit set leaves the flag null, because this constructor
            // never assigns false.
            PasswordMustBeChangedNextLogon = true;
        }
    }

    #region Public and internal properties

    /// <summary>
    /// The first name.
    /// </summary>
    public string Givenname
    {
        get;
        set;
    }

    /// <summary>
    /// The last name.
    /// </summary>
    public string Surname
    {
        get;
        set;
    }

    /// <summary>
    /// The display name.
    /// </summary>
    public string Displayname
    {
        get;
        set;
    }

    /// <summary>
    /// The password.
    /// </summary>
    public string Password
    {
        get;
        set;
    }

    /// <summary>
    /// The login name (new format), without domain prefix.
    /// </summary>
    public string Samaccountname
    {
        get;
        set;
    }

    /// <summary>
    /// Voicetelepone number.
    /// </summary>
    public string Voicetelephonenumber
    {
        get;
        set;
    }

    /// <summary>
    /// Description.
    /// </summary>
    public string Description
    {
        get;
        set;
    }

    /// <summary>
    /// Scriptpath.
    /// </summary>
    public string Scriptpath
    {
        get;
        set;
    }

    /// <summary>
    /// Primary Email Address / SmtpAddress.
    /// </summary>
    public string Emailaddress
    {
        get;
        set;
    }

    /// <summary>
    /// User cannot change password.
    /// </summary>
    public bool? Usercannotchangepassword
    {
        // Null means userAccountControl was not read. The three directory readers set this only
        // from the cannot-change bit.
        get;
        set;
    }

    /// <summary>
    /// Password never expires.
    /// </summary>
    public bool? PasswordNeverExpires
    {
        // Null until userAccountControl is read. Together with Lastpasswordset, it decides
        // PasswordMustBeChangedNextLogon in the directory readers.
        get;
        set;
    }

    /// <summary>
    /// Account is enabled.
    /// </summary>
    public bool? Enabled
    {
        // True when the disable bit of UserAccountControl is clear. Null when userAccountControl
        // was not read.
        get;
        set;
    }

    /// <summary>
    /// Primary group id.
    /// </summary>
    /// <remarks>
    /// Default group id is "513" (domain users).
    /// </remarks>
    public int? PrimaryGroupId
    {
        // The setter is internal, so code outside the assembly can only read this value. It is
        // filled from primaryGroupID by the directory readers.
        get;
        internal set;
    }

    /// <summary>
    /// Container dn.
    /// </summary>
    public string Container
    {
        // Only the shell reader fills this, from the OrganizationalUnit property. The directory
        // readers leave it unchanged.
        get;
        set;
    }

    /// <summary>
    /// Useraccountcontrol.
    /// Depends on the data source.
    /// </summary>
    public int UserAccountControl
    {
        // This is not nullable, so an unread userAccountControl leaves 0. A stored value of 0
        // looks the same to callers.
        get;
        set;
    }

    /// <summary>
    /// Gets the proxy addresses in the AD.
    /// </summary>
    /// <returns>
    /// The proxy addresses.
    /// </returns>
    public object[] GetProxyAddresses()
    {
        // Returns the stored array itself, not a copy. The result is null if no reader or setter
        // has supplied addresses. Changing an element changes the record.
        return proxyAddresses;
    }

    /// <summary>
    /// Sets the proxy addresses in the AD.
    /// </summary>
    /// <param name="values">
    /// The new values..
    /// </param>
    [ExcludeFromCodeCoverage]
    public void SetProxyAddresses(object[] values)
    {
        // Stores the caller's array reference as it is. Passing null clears the addresses.
        proxyAddresses = values;
    }

    /// <summary>
    /// gets or sets the security identifier of a directory object.
    /// </summary>
    public SecurityIdentifier Sid
    {
        // Null until objectSid is read. AddGroup compares group SIDs, not this value.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the object guid value.
    /// </summary>
    public Guid Guid
    {
        // Guid.Empty until objectGUID, or Guid on the shell path, is read.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the last time the password was set.
    /// </summary>
    public long? Lastpasswordset
    {
        // Raw pwdLastSet integer, or null when the attribute was not read. A value of 0 combined
        // with PasswordNeverExpires == false sets PasswordMustBeChangedNextLogon.
        get;
        set;
    }

    /// <summary>
    /// True, that the password must be changed at the next logon.
    /// </summary>
    public bool? PasswordMustBeChangedNextLogon
    {
        // This has three states. True is set by every directory reader when the password-last-set
        // value is 0 and PasswordNeverExpires is false. False is set only by
        // GetAdUser(SearchResult). Null means no reader decided.
        get;
        set;
    }

    /// <summary>
    /// The Userdn.
    /// </summary>
    public string UserDn
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the User base groups.
    /// <remarks>
    /// Does not include groups by group membership. Does include Domain Users and the object's primary group with Primary Group Relative Identifier 513 and 514 respectively.
    /// </remarks>
    /// </summary>
    public ReadOnlyCollection<AdGroup> Groups
    {
        get
        {
            // Each get wraps the live list in a new read-only view, so callers cannot add or
            // remove through it. The view follows later Add calls. It does not follow a list
            // replaced by the setter or by GroupsDistinct.
            return new ReadOnlyCollection<AdGroup>(groups);
        }

        internal set
        {
            // Copies the given sequence into a new list, so the caller's collection is not shared.
            // A null value throws ArgumentNullException from ToList.
            groups = value.ToList();
        }
    }

    /// <summary>
    /// Add groups to the state of a user.
    /// </summary>
    /// <param name="groupsToAdd">
    /// The groups To Add.
    /// </param>
    public void AddGroups(IEnumerable<AdGroup> groupsToAdd)
    {
        // Appends every group in order without any duplicate check. A null sequence throws
        // ArgumentNullException.
        groups.AddRange(groupsToAdd);
    }

    /// <summary>
    /// Add group to the state of a user.
    /// </summary>
    /// <param name="adGroup">
    /// The ad Group.
    /// </param>
    /// <param name="isDistinct">
    /// The is Distinct.
    /// </param>
    [ExcludeFromCodeCoverage]
    public void AddGroup(AdGroup adGroup, bool isDistinct = false)
    {
        if (isDistinct)
        {
            // Linear scan that compares SIDs with object.Equals. SecurityIdentifier compares by
            // value, so the same SID held in two different objects counts as a duplicate. Two
            // groups with null SIDs also count as equal, so the second one is skipped.
            if (!groups.Any(group => object.Equals(group.Sid, adGroup.Sid)))
            {
                groups.Add(adGroup);
            }
        }
        else
        {
            // Without isDistinct the group is appended unconditionally, even if an equal group is
            // already present.
            groups.Add(adGroup);
        }
    }

    /// <summary>
    /// Filters State Groups for unique objects.
    /// </summary>
    internal void GroupsDistinct() {
        // The comparer is told to treat groups as equal by their objectSid attribute.
        ListAdGroupEqualComparer comparer = new ListAdGroupEqualComparer()
        {
            AttributeToCompare = "objectSid"
        };

        // Distinct keeps the first occurrence of each equal set and preserves the original order.
        // The result replaces the list object, so views obtained earlier from Groups keep showing
        // the old list.
        groups = groups.Distinct(comparer).ToList();
    }

    /// <summary>
    /// Remove Adgroup to State.
    /// </summary>
    /// <param name="adGroup">
    /// The ad Group.
    /// </param>
    [ExcludeFromCodeCoverage]
    internal void RemoveGroup(AdGroup adGroup)
    {
        // Contains and Remove rely on AdGroup equality. Remove deletes only the first match.
        // Nothing happens when the group is absent.
        if (groups.Contains(adGroup))
        {
            groups.Remove(adGroup);
        }
    }

    /// <summary>
    /// Gets or sets the user principal name.
    /// </summary>
    public string UserPrincipalName
    {
        get;
        set;
    }

    #endregion

    #region Properties that support Exchange mailbox management

    /// <summary>
    /// Gets or sets a value indicating whether default config exchange is enabled.
    /// </summary>
    public bool? DefaultConfigExch
    {
        // Filled from mDBUseDefaults on the directory paths, and from UseDatabaseQuotaDefaults on
        // the shell path. Null when neither was read.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets a the mdb storage quota.
    /// </summary>
    public int? MdbStorageQuotaExch
    {
        // Filled from mDBStorageQuota, or from IssueWarningQuota on the shell path.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets a the mdb over quota limit.
    /// </summary>
    public int? MdbOverQuotaLimitExch
    {
        // Filled from mDBOverQuotaLimit, or from ProhibitSendQuota on the shell path.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets a the mdb over hard quota limit.
    /// </summary>
    public int? MdbOverHardQuotaLimitExch
    {
        // Filled from mDBOverHardQuotaLimit by the constructor and SetPropertiesDirectoryEntry,
        // and from ProhibitSendReceiveQuota on the shell path. The GetAdUser factories leave it
        // null.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the exchange server name.
    /// </summary>
    public string ExchangeServerName
    {
        // Derived from msExchHomeServerName through GetAdExchServerName on every directory path.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the name of the mail box database.
    /// </summary>
    /// <value>
    /// The name of the mail box database.
    /// </value>
    public string MailBoxDatabaseName
    {
        // Derived from homeMDB through GetAdExchDbName on every directory path.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the distinguishedname of the mail box database server.
    /// </summary>
    /// <value>
    /// The name of the mail box database.
    /// </value>
    public string MailboxDbDistinguishedName
    {
        // Every directory reader stores homeMDB here.
        get;
        internal set;
    }
    #endregion

    #region public static methods

    /// <summary>
    /// Gets a AD user from a AD search result.
    /// </summary>
    /// <param name="searchResult">
    /// The search Result.
    /// </param>
    /// <returns>
    /// The <see cref="AdUser"/>.
    /// </returns>
    internal static AdUser GetAdUser(SearchResult searchResult)
    {
        // A null result throws. A result without property data yields an empty user instead of
        // throwing, which is more lenient than the constructor.
        if (searchResult == null)
        {
            throw new ArgumentNullException(nameof(searchResult));
        }

        AdUser adUser = new AdUser();

        if (searchResult.Properties == null)
        {
            return adUser;
        }

        if (searchResult.Properties.PropertyNames == null)
        {
            return adUser;
        }

        // Unlike the constructor, these branches read the first value directly, without testing
        // Count first.
        foreach (string attributeName in searchResult.Properties.PropertyNames)
        {
            // Null names are skipped.
            if (attributeName != null)
            {
                // The value collection is looked up once per name and reused by the branch that
                // matches.
                var propertyValueCollection = searchResult.Properties[attributeName];

                if (string.Equals(attributeName, AttributeNames.Description, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Description = (string)propertyValueCollection[0];
                }
                else if (string.Equals(attributeName, AttributeNames.DisplayName, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Displayname = (string)propertyValueCollection[0];
                }
                else if (string.Equals(attributeName, AttributeNames.EmailAddress, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Emailaddress = (string)propertyValueCollection[0];
                }
                else if (string.Equals(attributeName, AttributeNames.GivenName, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Givenname = (string)propertyValueCollection[0];
                }
                else if (string.Equals(attributeName, AttributeNames.ObjectGuid, StringComparison.OrdinalIgnoreCase))
                {
                    if (System.Type.GetType("System.Byte[]") != null)
                    {
                        // The value must be a 16-byte array, or the Guid constructor throws
                        // ArgumentException.
                        byte[] guidValue = (byte[])propertyValueCollection[0];
                        adUser.Guid = new Guid(guidValue);
                    }
                }
                else if (string.Equals(attributeName, AttributeNames.PasswordLastSet, StringComparison.OrdinalIgnoreCase))
                {
                    // Convert.ToInt64 accepts a boxed long or a numeric string. It is more
                    // tolerant than the constructor's direct cast.
                    adUser.Lastpasswordset = Convert.ToInt64(propertyValueCollection[0]);
                }
                else if (string.Equals(attributeName, AttributeNames.PrimaryGroupID, StringComparison.OrdinalIgnoreCase))
                {
                    // Convert.ToInt32 accepts a boxed int or a numeric string. For example, the
                    // string "513" gives 513.
                    adUser.PrimaryGroupId = Convert.ToInt32(propertyValueCollection[0]);
                }
                else if (string.Equals(attributeName, AttributeNames.ProxyAddresses, StringComparison.OrdinalIgnoreCase))
                {
                    // The array is sized from the collection. A collection with no values yields
                    // an empty array rather than leaving the field null.
                    adUser.proxyAddresses = new object[propertyValueCollection.Count];
                    for (int x = 0; x < propertyValueCollection.Count; x++)
                    {
                        adUser.proxyAddresses[x] = propertyValueCollection[x];
                    }
                }
                else if (string.Equals(attributeName, AttributeNames.ScriptPath, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Scriptpath = (string)propertyValueCollection[0];
                }
                else if (string.Equals(attributeName, AttributeNames.Sid, StringComparison.OrdinalIgnoreCase))
                {
                    // The SID comes from the GetSecurityIdentifier extension, applied to the whole
                    // search result rather than to this value collection.
                    adUser.Sid = searchResult.GetSecurityIdentifier();
                }
                else if (string.Equals(attributeName, AttributeNames.SamAccountName, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Samaccountname = (string)propertyValueCollection[0];
                }
                else if (attributeName.Equals(AttributeNames.Surname))
                {
                    // This branch matches only the exact casing "sn". Any other casing falls
                    // through to the case-insensitive branch further down.
                    adUser.Surname = (string)propertyValueCollection[0];
                }
                else if (string.Equals(attributeName, AttributeNames.UserAccountControl, StringComparison.OrdinalIgnoreCase))
                {
                    // The direct unboxing requires a boxed Int32. The three flags are then derived
                    // from it, as in the constructor.
                    adUser.UserAccountControl = (int)propertyValueCollection[0];
                    adUser.Enabled = (adUser.UserAccountControl & (int)UacFlags.ACCOUNTDISABLE) <= 0;
                    adUser.Usercannotchangepassword = (adUser.UserAccountControl & (int)UacFlags.PASSWD_CANT_CHANGE) > 0;
                    adUser.PasswordNeverExpires = (adUser.UserAccountControl & (int)UacFlags.DONT_EXPIRE_PASSWD) > 0;
                }
                else if (string.Equals(attributeName, AttributeNames.VoicetelephoneNumber, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Voicetelephonenumber = (string)propertyValueCollection[0];
                }
                else if (string.Equals(attributeName, AttributeNames.Surname, StringComparison.OrdinalIgnoreCase))
                {
                    // Catches "sn" in any casing that the exact-case branch above did not match.
                    adUser.Surname = (string)propertyValueCollection[0];
                }
                else if (string.Equals(attributeName, AttributeNames.MdbUseDefault, StringComparison.OrdinalIgnoreCase))
                {
                    // The "as bool?" conversion yields null for a value that is not a boolean,
                    // instead of throwing.
                    adUser.DefaultConfigExch = propertyValueCollection[0] as bool?;
                }
                else if (string.Equals(attributeName, AttributeNames.MdbStorageQuota, StringComparison.OrdinalIgnoreCase))
                {
                    // A null first value is skipped. Otherwise Convert.ToInt32 turns a boxed int
                    // or a numeric string into the quota.
                    if (propertyValueCollection[0] != null)
                    {
                        adUser.MdbStorageQuotaExch = Convert.ToInt32(propertyValueCollection[0]);
                    }
                }
                else if (string.Equals(attributeName, AttributeNames.MdbOverQuotaLimit, StringComparison.OrdinalIgnoreCase))
                {
                    if (propertyValueCollection[0] != null)
                    {
                        adUser.MdbOverQuotaLimitExch = Convert.ToInt32(propertyValueCollection[0]);
                    }
                }
                else if (string.Equals(attributeName, AttributeNames.HomeMdb, StringComparison.OrdinalIgnoreCase))
                {
                    // Here homeMDB is stored as MailboxDbDistinguishedName, and the database name
                    // is derived from it.
                    adUser.MailboxDbDistinguishedName = (string)propertyValueCollection[0];
                    adUser.MailBoxDatabaseName = adUser.MailboxDbDistinguishedName.GetAdExchDbName();
                }
                else if (string.Equals(attributeName, AttributeNames.MsExchHomeServerName, StringComparison.OrdinalIgnoreCase))
                {
                    // The msExchHomeServerName value is held only locally. Only the derived server
                    // name is kept.
                    string homeServerName = (string)propertyValueCollection[0];
                    adUser.ExchangeServerName = homeServerName.GetAdExchServerName();
                }
                else if (string.Equals(attributeName, AttributeNames.DistinguishedName, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.UserDn = (string)propertyValueCollection[0];
                }
            }
        }

        // a password that was never set and may expire must be changed at the next logon
        if (adUser.Lastpasswordset == 0 && adUser.PasswordNeverExpires == false)
        {
            // For example, pwdLastSet 0 with the never-expire bit clear gives true.
            adUser.PasswordMustBeChangedNextLogon = true;
        }
        else if (adUser.Lastpasswordset.HasValue && adUser.PasswordNeverExpires.HasValue)
        {
            // Both values were read and the first rule did not apply, so the flag becomes false.
            // For example, a nonzero pwdLastSet, or 0 with the never-expire bit set, gives false.
            // If either value is missing, the flag stays null.
            adUser.PasswordMustBeChangedNextLogon = false;
        }

        return adUser;
    }

    /// <summary>
    /// Gets a AD user from a AD search result.
    /// </summary>
    /// <param name="searchResultEntry">
    /// The search Result Entry.
    /// </param>
    /// <returns>
    /// The <see cref="AdUser"/>.
    /// </returns>
    internal static AdUser GetAdUser(SearchResultEntry searchResultEntry)
    {
        // A null entry throws. Entries without attributes yield an empty user.
        if (searchResultEntry == null)
        {
            throw new ArgumentNullException(nameof(searchResultEntry));
        }

        AdUser adUser = new AdUser();

        // The null-conditional read covers both a null attribute collection and null values.
        // Either case returns an empty user.
        if (searchResultEntry.Attributes?.Values == null)
        {
            return adUser;
        }

        // Each DirectoryAttribute carries its own name and values. The name is compared instead of
        // being looked up by key.
        foreach (DirectoryAttribute directoryAttribute in searchResultEntry.Attributes.Values)
        {
            // Null attributes and unnamed attributes are skipped.
            if (directoryAttribute?.Name != null)
            {
                string attributeName = directoryAttribute.Name;

                if (string.Equals(attributeName, AttributeNames.Description, StringComparison.OrdinalIgnoreCase))
                {
                    // The DirectoryAttribute indexer returns text values as strings, so text
                    // attributes are cast straight to string.
                    adUser.Description = (string)directoryAttribute[0];
                }
                else if (string.Equals(attributeName, AttributeNames.DisplayName, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Displayname = (string)directoryAttribute[0];
                }
                else if (string.Equals(attributeName, AttributeNames.EmailAddress, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Emailaddress = (string)directoryAttribute[0];
                }
                else if (string.Equals(attributeName, AttributeNames.GivenName, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Givenname = (string)directoryAttribute[0];
                }
                else if (string.Equals(attributeName, AttributeNames.ObjectGuid, StringComparison.OrdinalIgnoreCase))
                {
                    Type binaryType = System.Type.GetType("System.Byte[]");

                    if (binaryType != null)
                    {
                        // GetValues with the byte array type forces the raw bytes. The GUID then
                        // gets its 16 binary bytes rather than a decoded string.
                        byte[] guidValue = (byte[])directoryAttribute.GetValues(binaryType)[0];
                        adUser.Guid = new Guid(guidValue);
                    }
                }
                else if (string.Equals(attributeName, AttributeNames.PasswordLastSet, StringComparison.OrdinalIgnoreCase))
                {
                    // Numbers arrive as text here. For example, "0" parses to 0, which later sets
                    // the next-logon flag. Non-numeric text throws FormatException.
                    adUser.Lastpasswordset = Convert.ToInt64((string)directoryAttribute[0]);
                }
                else if (string.Equals(attributeName, AttributeNames.PrimaryGroupID, StringComparison.OrdinalIgnoreCase))
                {
                    // Parsed from text. For example, "513" gives PrimaryGroupId 513.
                    adUser.PrimaryGroupId = Convert.ToInt32((string)directoryAttribute[0]);
                }
                else if (string.Equals(attributeName, AttributeNames.ProxyAddresses, StringComparison.OrdinalIgnoreCase))
                {
                    // Each value is copied as the indexer returns it, which is normally a string.
                    // Zero values give an empty array.
                    adUser.proxyAddresses = new object[directoryAttribute.Count];
                    for (int x = 0; x < directoryAttribute.Count; x++)
                    {
                        adUser.proxyAddresses[x] = directoryAttribute[x];
                    }
                }
                else if (string.Equals(attributeName, AttributeNames.ScriptPath, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Scriptpath = (string)directoryAttribute[0];
                }
                else if (attributeName.Equals(AttributeNames.Sid))
                {
                    // This SID branch matches only the exact casing "objectSid", because there is
                    // no case-insensitive fallback for it.
                    Type binaryType = System.Type.GetType("System.Byte[]");

                    if (binaryType != null)
                    {
                        // The raw bytes are requested as binary so the SID parses from offset 0.
                        byte[] bytes = (byte[])directoryAttribute.GetValues(binaryType)[0];
                        adUser.Sid = new SecurityIdentifier(bytes, 0);
                    }
                }
                else if (string.Equals(attributeName, AttributeNames.SamAccountName, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Samaccountname = (string)directoryAttribute[0];
                }
                else if (attributeName.Equals(AttributeNames.Surname))
                {
                    // Exact-case match for "sn". Other casings are handled by the fallback branch
                    // below.
                    adUser.Surname = (string)directoryAttribute[0];
                }
                else if (string.Equals(attributeName, AttributeNames.UserAccountControl, StringComparison.OrdinalIgnoreCase))
                {
                    // The text is parsed before the bit tests. For example, "514" becomes 514, and
                    // Enabled, Usercannotchangepassword and PasswordNeverExpires are then derived
                    // from it.
                    adUser.UserAccountControl = Convert.ToInt32((string)directoryAttribute[0]);
                    adUser.Enabled = (adUser.UserAccountControl & (int)UacFlags.ACCOUNTDISABLE) <= 0;
                    adUser.Usercannotchangepassword = (adUser.UserAccountControl & (int)UacFlags.PASSWD_CANT_CHANGE) > 0;
                    adUser.PasswordNeverExpires = (adUser.UserAccountControl & (int)UacFlags.DONT_EXPIRE_PASSWD) > 0;
                }
                else if (string.Equals(attributeName, AttributeNames.VoicetelephoneNumber, StringComparison.OrdinalIgnoreCase))
                {
                    adUser.Voicetelephonenumber = (string)directoryAttribute[0];
                }
                else if (string.Equals(attributeName, AttributeNames.Surname, StringComparison.OrdinalIgnoreCase))
                {
                    // Catches "sn" in casings other than the exact one.
                    adUser.Surname = (string)directoryAttribute[0];
                }
                else if (string.Equals(attributeName, AttributeNames.MdbUseDefault, StringComparison.OrdinalIgnoreCase))
                {
                    // LDAP booleans come as text such as "TRUE" or "FALSE". Convert.ToBoolean
                    // ignores case, so "TRUE" gives true.
                    string configValue = (string)directoryAttribute[0];

                    // Null or empty text is skipped, so DefaultConfigExch stays null.
                    if (!string.IsNullOrEmpty(configValue))
                    {
                        adUser.DefaultConfigExch = Convert.ToBoolean(configValue);
                    }
                }
                else if (string.Equals(attributeName, AttributeNames.MdbStorageQuota, StringComparison.OrdinalIgnoreCase))
                {
                    if (directoryAttribute[0] != null)
                    {
                        // Text such as "0" is parsed to 0.
                        adUser.MdbStorageQuotaExch = Convert.ToInt32((string)directoryAttribute[0]);
                    }
                }
                else if (string.Equals(attributeName, AttributeNames.MdbOverQuotaLimit, StringComparison.OrdinalIgnoreCase))
                {
                    if (directoryAttribute[0] != null)
                    {
                        // Convert.ToInt32 receives the string value as an object and parses it the
                        // same way.
                        adUser.MdbOverQuotaLimitExch = Convert.ToInt32(directoryAttribute[0]);
                    }
                }
                else if (string.Equals(attributeName, AttributeNames.HomeMdb, StringComparison.OrdinalIgnoreCase))
                {
                    // As on the ADSI search path, homeMDB is stored and the database name is
                    // derived from it.
                    adUser.MailboxDbDistinguishedName = (string)directoryAttribute[0];
                    adUser.MailBoxDatabaseName = adUser.MailboxDbDistinguishedName.GetAdExchDbName();
                }
                else if (string.Equals(attributeName, AttributeNames.MsExchHomeServerName, StringComparison.OrdinalIgnoreCase))
                {
                    // Only the server name derived from msExchHomeServerName is kept.
                    string homeServerName = (string)directoryAttribute[0];
                    adUser.ExchangeServerName = homeServerName.GetAdExchServerName();
                }
            }
        }

        // a password that was never set and may expire must be changed at the next logon
        if (adUser.Lastpasswordset == 0 && adUser.PasswordNeverExpires == false)
        {
            // Only true is ever assigned here. When the rule does not apply, the flag keeps its
            // null default.
            adUser.PasswordMustBeChangedNextLogon = true;
        }

        return adUser;
    }
    #endregion

    #region Internal methods

    /// <summary>
    /// Sets the properties on the object.
    /// </summary>
    /// <param name="properties">
    /// The properties.
    /// </param>
    /// <param name="result">
    /// The result.
    /// </param>
    internal void SetPropertiesDirectoryEntry(List<string> properties, DirectoryEntry result)
    {
        // Updates this instance from a bound entry, looking only at the names listed in
        // properties. The switch compares exact case, so "displayname" would be ignored. Names
        // without a case are skipped. Properties with no values keep their current values, which
        // lets repeated calls add fields without clearing earlier ones.
        foreach (string propertyName in properties)
        {
            switch (propertyName)
            {
                case AttributeNames.Description:
                    // Every case checks Count > 0 first, so a missing attribute leaves the current
                    // value in place.
                    if (result.Properties[AttributeNames.Description].Count > 0)
                    {
                        Description = (string)result.Properties[AttributeNames.Description][0];
                    }

                    break;
                case AttributeNames.DisplayName:
                    if (result.Properties[AttributeNames.DisplayName].Count > 0)
                    {
                        Displayname = (string)result.Properties[AttributeNames.DisplayName][0];
                    }

                    break;
                case AttributeNames.EmailAddress:
                    if (result.Properties[AttributeNames.EmailAddress].Count > 0)
                    {
                        Emailaddress = (string)result.Properties[AttributeNames.EmailAddress][0];
                    }

                    break;
                case AttributeNames.GivenName:
                    if (result.Properties[AttributeNames.GivenName].Count > 0)
                    {
                        Givenname = (string)result.Properties[AttributeNames.GivenName][0];
                    }

                    break;
                case AttributeNames.ObjectGuid:
                    if (result.Properties[AttributeNames.ObjectGuid].Count > 0)
                    {
                        byte[] guidValue = (byte[])result.Properties[AttributeNames.ObjectGuid][0];
                        Guid = new Guid(guidValue);
                    }

                    break;
                case AttributeNames.PasswordLastSet:
                    if (result.Properties[AttributeNames.PasswordLastSet].Count > 0)
                    {
                        // Through DirectoryEntry, pwdLastSet arrives as a COM large-integer
                        // object, not a long. It is therefore passed to
                        // ProviderUtils.ConvertLargeIntegerToInt64 instead of being cast.
                        Lastpasswordset = ProviderUtils.ConvertLargeIntegerToInt64(result.Properties[AttributeNames.PasswordLastSet].Value);
                    }

                    break;
                case AttributeNames.PrimaryGroupID:
                    if (result.Properties[AttributeNames.PrimaryGroupID].Count > 0)
                    {
                        // The direct unboxing requires a boxed Int32.
                        PrimaryGroupId = (int)result.Properties[AttributeNames.PrimaryGroupID][0];
                    }

                    break;
                case AttributeNames.ProxyAddresses:
                    if (result.Properties[AttributeNames.ProxyAddresses].Count > 0)
                    {
                        // Copies every value in order into a new array that replaces any earlier
                        // one.
                        int len = result.Properties[AttributeNames.ProxyAddresses].Count;
                        proxyAddresses = new object[len];
                        for (int i = 0; i < len; i++)
                        {
                            proxyAddresses[i] = result.Properties[AttributeNames.ProxyAddresses][i];
                        }
                    }
                    break;
                case AttributeNames.ScriptPath:
                    if (result.Properties[AttributeNames.ScriptPath].Count > 0)
                    {
                        Scriptpath = (string)result.Properties[AttributeNames.ScriptPath][0];
                    }

                    break;
                case AttributeNames.Sid:
                    if (result.Properties[AttributeNames.Sid].Count > 0)
                    {
                        byte[] sidbytes = (byte[])result.Properties[AttributeNames.Sid][0];
                        Sid = new SecurityIdentifier(sidbytes, 0);
                    }

                    break;
                case AttributeNames.SamAccountName:
                    if (result.Properties[AttributeNames.SamAccountName].Count > 0)
                    {
                        Samaccountname = (string)result.Properties[AttributeNames.SamAccountName][0];
                    }

                    break;
                case AttributeNames.Surname:
                    if (result.Properties[AttributeNames.Surname].Count > 0)
                    {
                        Surname = (string)result.Properties[AttributeNames.Surname][0];
                    }

                    break;
                case AttributeNames.UserAccountControl:
                    if (result.Properties[AttributeNames.UserAccountControl].Count > 0)
                    {
                        // The same bit tests as the other readers. The PasswordNeverExpires value
                        // set here feeds the check after the loop.
                        UserAccountControl = (int)result.Properties[AttributeNames.UserAccountControl][0];
                        Enabled = (UserAccountControl & (int)UacFlags.ACCOUNTDISABLE) <= 0;
                        Usercannotchangepassword = (UserAccountControl & (int)UacFlags.PASSWD_CANT_CHANGE) > 0;
                        PasswordNeverExpires = (UserAccountControl & (int)UacFlags.DONT_EXPIRE_PASSWD) > 0;
                    }

                    break;
                case AttributeNames.VoicetelephoneNumber:
                    if (result.Properties[AttributeNames.VoicetelephoneNumber].Count > 0)
                    {
                        Voicetelephonenumber = (string)result.Properties[AttributeNames.VoicetelephoneNumber][0];
                    }

                    break;
                case AttributeNames.MdbUseDefault:
                    // Both a null collection and an empty collection leave the existing value
                    // unchanged. The same guard pattern is used for the mailbox attributes that
                    // follow.
                    if (result.Properties[AttributeNames.MdbUseDefault] != null)
                    {
                        if (result.Properties[AttributeNames.MdbUseDefault].Count > 0)
                        {
                            // The unboxing requires a boolean value.
                            DefaultConfigExch = (bool)result.Properties[AttributeNames.MdbUseDefault][0];
                        }
                    }

                    break;
                case AttributeNames.MdbStorageQuota:
                    if (result.Properties[AttributeNames.MdbStorageQuota] != null)
                    {
                        if (result.Properties[AttributeNames.MdbStorageQuota].Count > 0)
                        {
                            // The direct unboxing requires a boxed Int32.
                            MdbStorageQuotaExch = (int)result.Properties[AttributeNames.MdbStorageQuota][0];
                        }
                    }

                    break;
                case AttributeNames.MdbOverQuotaLimit:
                    if (result.Properties[AttributeNames.MdbOverQuotaLimit] != null)
                    {
                        if (result.Properties[AttributeNames.MdbOverQuotaLimit].Count > 0)
                        {
                            MdbOverQuotaLimitExch = (int)result.Properties[AttributeNames.MdbOverQuotaLimit][0];
                        }
                    }

                    break;
                case AttributeNames.MdbOverHardQuotaLimit:
                    if (result.Properties[AttributeNames.MdbOverHardQuotaLimit] != null)
                    {
                        if (result.Properties[AttributeNames.MdbOverHardQuotaLimit].Count > 0)
                        {
                            MdbOverHardQuotaLimitExch = (int)result.Properties[AttributeNames.MdbOverHardQuotaLimit][0];
                        }
                    }

                    break;
                case AttributeNames.MsExchHomeServerName:
                    if (result.Properties[AttributeNames.MsExchHomeServerName] != null)
                    {
                        if (result.Properties[AttributeNames.MsExchHomeServerName].Count > 0)
                        {
                            // Only the derived server name is kept. MailboxDbDistinguishedName is
                            // set by the homeMDB case instead.
                            string homeServerName = (string)result.Properties[AttributeNames.MsExchHomeServerName][0];
                            ExchangeServerName = homeServerName.GetAdExchServerName();
                        }
                    }

                    break;
                case AttributeNames.HomeMdb:
                    if (result.Properties[AttributeNames.HomeMdb] != null)
                    {
                        if (result.Properties[AttributeNames.HomeMdb].Count > 0)
                        {
                            // Stores the homeMDB value and derives the database name from it.
                            MailboxDbDistinguishedName = (string)result.Properties[AttributeNames.HomeMdb][0];
                            MailBoxDatabaseName = MailboxDbDistinguishedName.GetAdExchDbName();
                        }
                    }

                    break;
            }
        }

        // a password that was never set and may expire must be changed at the next logon
        if (Lastpasswordset == 0 && PasswordNeverExpires == false)
        {
            // The rule runs after every listed name has been processed. It never clears a flag
            // that is already true.
            PasswordMustBeChangedNextLogon = true;
        }
    }

    /// <summary>
    /// Sets the properties on the object.
    /// </summary>
    /// <param name="properties">
    /// The properties.
    /// </param>
    /// <param name="result">
    /// The result.
    /// </param>
    /// <param name="withObjects">
    /// The with Objects.
    /// </param>
    internal void SetPropertiesPsObject(List<string> properties, PSObject result, bool withObjects = true)
    {
        // The names are cmdlet property names, not LDAP attributes. A missing property returns
        // null from the indexer and its case is skipped. This reader never touches
        // UserAccountControl, the account flags or PasswordMustBeChangedNextLogon.
        foreach (string propertyName in properties)
        {
            switch (propertyName)
            {
                case "DisplayName":
                    if (result.Properties["DisplayName"] != null)
                    {
                        // The value must be a string or null. Any other type throws
                        // InvalidCastException.
                        Displayname = (string)result.Properties["DisplayName"].Value;
                    }

                    break;
                case "PrimarySmtpAddress":
                    if (result.Properties["PrimarySmtpAddress"] != null)
                    {
                        Emailaddress = (string)result.Properties["PrimarySmtpAddress"].Value;
                    }

                    break;
                case "EmailAddresses":
                    // The null-conditional check skips both an absent property and a null value.
                    if (result.Properties["EmailAddresses"]?.Value != null)
                    {
                        // The value is a PSObject wrapper whose ImmediateBaseObject must be an
                        // ArrayList. Each element is copied as it is, so the array can hold
                        // non-string address objects.
                        ArrayList addresses = (ArrayList)((PSObject)result.Properties["EmailAddresses"].Value).ImmediateBaseObject;
                        int len = addresses.Count;
                        proxyAddresses = new object[len];
                        int i = 0;
                        foreach (var address in addresses)
                        {
                            proxyAddresses[i] = address;
                            i++;
                        }
                    }

                    break;
                case "FirstName":
                    if (result.Properties["FirstName"] != null)
                    {
                        Givenname = (string)result.Properties["FirstName"].Value;
                    }

                    break;
                case "Guid":
                    if (result.Properties["Guid"] != null)
                    {
                        // The unboxing requires the value to be a Guid.
                        Guid = (Guid)result.Properties["Guid"].Value;
                    }

                    break;
                case "OrganizationalUnit":
                    if (result.Properties["OrganizationalUnit"] != null)
                    {
                        // The only place that sets Container.
                        Container = (string)result.Properties["OrganizationalUnit"].Value;
                    }

                    break;
                case "SamAccountName":
                    if (result.Properties["SamAccountName"] != null)
                    {
                        Samaccountname = (string)result.Properties["SamAccountName"].Value;
                    }

                    break;
                case "LastName":
                    if (result.Properties["LastName"] != null)
                    {
                        Surname = (string)result.Properties["LastName"].Value;
                    }

                    break;
                case "Phone":
                    if (result.Properties["Phone"] != null)
                    {
                        Voicetelephonenumber = (string)result.Properties["Phone"].Value;
                    }

                    break;
                case "UseDatabaseQuotaDefaults":
                    if (result.Properties["UseDatabaseQuotaDefaults"] != null)
                    {
                        // The unboxing requires a boolean value.
                        DefaultConfigExch = (bool)result.Properties["UseDatabaseQuotaDefaults"].Value;
                    }

                    break;
                case "IssueWarningQuota":
                    if (result.Properties["IssueWarningQuota"] != null)
                    {
                        // Convert.ToInt32 turns a null value into 0. A value that is not
                        // convertible throws InvalidCastException.
                        MdbStorageQuotaExch = Convert.ToInt32(result.Properties["IssueWarningQuota"].Value);
                    }

                    break;
                case "ProhibitSendQuota":
                    if (result.Properties["ProhibitSendQuota"] != null)
                    {
                        // The send quota maps to MdbOverQuotaLimitExch, using the same conversion
                        // rules.
                        MdbOverQuotaLimitExch = Convert.ToInt32(result.Properties["ProhibitSendQuota"].Value);
                    }

                    break;
                case "ProhibitSendReceiveQuota":
                    if (result.Properties["ProhibitSendReceiveQuota"] != null)
                    {
                        // The send-and-receive quota maps to MdbOverHardQuotaLimitExch, using the
                        // same conversion rules.
                        MdbOverHardQuotaLimitExch = Convert.ToInt32(result.Properties["ProhibitSendReceiveQuota"].Value);
                    }

                    break;
            }
        }
    }
    #endregion
}
