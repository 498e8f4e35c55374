/*
 * Performs directory and mail administration through static helpers that each open their own LDAP,
 * WinNT, WMI or remote PowerShell connection from an optional NetworkCredential. An update runs
 * from UpdateAdUser through UpdateUserAccountAd. There, SetUserAdAttrAndEmailAttr writes
 * attributes and account flags via SetUserAdAttributes and, when a mail database is named, sets up
 * the mailbox through CreateOrUpdateMailBoxForAdUser. Group memberships change next, and a
 * container move comes last. Reads such as GetAdUser and GetAdGroup run a DirectorySearcher, then
 * expand membership from member or memberOf values, tokenGroups or transitive searches. The only
 * shared state is two lazily built attribute lists.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory
{
    /// <summary>
    /// Dieser Typ enthält AD Methoden.
    /// </summary>
    internal static class ActiveDirectoryObjects
    {
        /// <summary>
        /// Cache behind AdUserProperties; it stays null until that property is first read.
        /// </summary>
        private static List<string> adUserProperties;
        /// <summary>
        /// Cache behind UserMailBoxProperties; it stays null until that property is first read.
        /// </summary>
        private static List<string> userMailBoxProperties;

        /// <summary>
        /// Default LDAP attribute set for user objects. GetAdUser loads it when the caller names no
        /// attributes, and SetUserAdAttrAndEmailAttr and MoveAdUser refresh or read exactly these
        /// before copying values into an AdUser. Because "memberOf" is in the list, a default
        /// GetAdUser call goes on to resolve groups; removing it would silently switch that off.
        /// </summary>
        private static List<string> AdUserProperties
        {
            get
            {
                // The list is built on the first read and the same instance is handed out
                // afterwards, so any caller that changes it changes the attribute set for every
                // later call in the process.
                return adUserProperties ?? (adUserProperties = new List<string>
                                                                   {
                                                                       "description",
                                                                       "displayName",
                                                                       "mail",
                                                                       "givenName",
                                                                       "objectGUID",
                                                                       "pwdLastSet",
                                                                       "primaryGroupID",
                                                                       "proxyAddresses",
                                                                       "scriptPath",
                                                                       "objectSid",
                                                                       "sAMAccountName",
                                                                       "sn",
                                                                       "userAccountControl",
                                                                       "telephoneNumber",
                                                                       "mDBUseDefaults",
                                                                       "mDBStorageQuota",
                                                                       "mDBOverQuotaLimit",
                                                                       "mDBOverHardQuotaLimit",
                                                                       "homeMDB",
                                                                       "msExchHomeServerName",
                                                                       "memberOf"
                                                                   });
            }
        }

        /// <summary>
        /// Property names of the object returned by the remote Get-Mailbox command.
        /// CreateOrUpdateMailBoxForAdUser copies them into an AdUser through SetPropertiesPsObject.
        /// These are names of the command's output properties, not LDAP attribute names, so they
        /// must match what the mail server returns.
        /// </summary>
        private static List<string> UserMailBoxProperties
        {
            get
            {
                return userMailBoxProperties ?? (userMailBoxProperties = new List<string>
                                                                           {
                                                                               "DisplayName",
                                                                               "SamAccountName",
                                                                               "PrimarySmtpAddress",
                                                                               "FirstName",
                                                                               "LastName",
                                                                               "EmailAddresses",
                                                                               "OrganizationalUnit",
                                                                               "Guid",
                                                                               "Phone",
                                                                               "UseDatabaseQuotaDefaults",
                                                                               "ProhibitSendQuota",
                                                                               "ProhibitSendReceiveQuota",
                                                                               "IssueWarningQuota"
                                                                           });
            }
        }

        /// <summary>
        /// Aktualisiert den AD Benutzer mit den neuen Werten
        /// </summary>
        /// <param name="adUser">AD Benutzer mit den Werten</param>
        /// <param name="addingInGroups">Hinzufuegen in AD Gruppen</param>
        /// <param name="deleteFromGroups">Loeschen von AD Gruppen</param>
        /// <param name="emailserver">E-Mail Server </param>
        /// <param name="emaildatabase">E-Mail Datenbank</param>
        /// <param name="networkCredential">Net Creds</param>
        /// <returns>AdUser</returns>
        internal static AdUser UpdateAdUser(AdUser adUser, List<AdGroup> addingInGroups = null, List<AdGroup> deleteFromGroups = null, string emailserver = null, string emaildatabase = null, NetworkCredential networkCredential = null)
        {
            // Only forwards: the null-conditional reads pass a null user name and password when no
            // credential is given, and UpdateUserAccountAd then hands those nulls on to every
            // DirectoryEntry it opens.
            return UpdateUserAccountAd(networkCredential.GetDomainName(),
                emailserver,
                emaildatabase,
                adUser,
                addingInGroups,
                deleteFromGroups,
                networkCredential?.UserName,
                networkCredential?.Password);
        }

        /// <summary>
        /// Löscht ein AD Benutzer
        /// </summary>
        /// <param name="keys">Identifiers des Benutzers</param>
        /// <param name="networkCredential">Net Creds</param>
        internal static void DeleteAdUser(SingleKeyAttribute keys, NetworkCredential networkCredential = null)
        {
            var domain = networkCredential.GetDomainName();
            // The domain serves both as the PrincipalContext server name and, converted by
            // ProviderUtils.GetAdDistinguishedName, as its container, so the lookup below is
            // rooted at that domain's naming context.
            var domainDn = ProviderUtils.GetAdDistinguishedName(domain);
            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();

            using (var principalContext = new PrincipalContext(ContextType.Domain, domain, domainDn, user, password))
            {
                // Key precedence is a non-empty Guid, then a Sid, then the logon name as
                // sAMAccountName. Example: keys with both a Guid and a Logonname set search by
                // Guid only, and the logon name is ignored.
                var type = keys.Guid != Guid.Empty ? IdentityType.Guid : (keys.Sid != null ? IdentityType.Sid : IdentityType.SamAccountName);
                // Must follow the same precedence as the identity type chosen just above,
                // otherwise the type and the value passed to FindByIdentity would disagree.
                var identity = keys.Guid != Guid.Empty ? keys.Guid.ToString() : (keys.Sid != null ? keys.Sid.ToString() : keys.Logonname);
                using (var myUser = UserPrincipal.FindByIdentity(principalContext, type, identity))
                {
                    // A missing user is reported as an exception, not as a silent no-op, so
                    // callers can tell "deleted" from "never existed".
                    if (myUser == null)
                    {
                        throw UserNotFoundException.GetUserNotFoundException(keys);
                    }

                    // Removes the object from the directory at once; nothing further needs
                    // committing.
                    myUser.Delete();
                }
            }
        }

        /// <summary>
        /// Erstellt eine AD EMail Box für AD Benutzer
        /// </summary>
        /// <param name="exchangeservername">EMail Server</param>
        /// <param name="emaildatabasename">E-Mail Datenbank</param>
        /// <param name="inputToCreate">True für ein anlegen von EMail Box für ADUser oder False für ändern</param>
        /// <param name="exchangeMailBox">EMail Box Daten</param>
        /// <param name="networkCredential">Net Creds</param>
        /// <returns>AdUser</returns>
        internal static AdUser CreateOrUpdateMailBoxForAdUser(string exchangeservername, string emaildatabasename, bool inputToCreate, ExchangeMailBox exchangeMailBox, NetworkCredential networkCredential = null)
        {
            // Kept as a local copy because the method may switch an update into a create when no
            // mailbox exists yet.
            var toCreate = inputToCreate;
            var domain = networkCredential.GetDomainName();
            var adUser = new AdUser();
            var uri = "http://" + exchangeservername + "." + domain + "/PowerShell";

            // PSCredential takes only a SecureString, so the clear-text password is copied into
            // one character by character. Without a password the SecureString stays empty. It is
            // disposed when this block ends, after the session is closed.
            using (var securePassword = new SecureString())
            {
                if (networkCredential?.Password != null)
                {
                    var clearPassword = networkCredential.Password;
                    foreach (var c in clearPassword.ToCharArray())
                    {
                        securePassword.AppendChar(c);
                    }
                }

                PSCredential psCredential = null;
                if (!string.IsNullOrEmpty(networkCredential?.UserName))
                {
                    psCredential = new PSCredential(domain + "\\" + networkCredential.UserName, securePassword);
                }

                // Kerberos authentication and a Negotiate proxy setting are fixed here; the schema
                // URI selects the mail server's PowerShell configuration on the remote endpoint.
                var wSManConnectionInfo =
                    new WSManConnectionInfo(
                        new Uri(uri),
                        "http://schemas.microsoft.com/powershell/Microsoft.Exchange",
                        psCredential)
                    {
                        AuthenticationMechanism = AuthenticationMechanism.Kerberos,
                        ProxyAuthentication = AuthenticationMechanism.Negotiate
                    };

                // One PowerShell instance and one remote runspace serve every command in this
                // method. Each step replaces Commands and clears the streams before invoking, so
                // errors from an earlier step are not read as errors of the next.
                using (var powershellobject = PowerShell.Create())
                using (var runspace = RunspaceFactory.CreateRunspace(wSManConnectionInfo))
                {
                    var alreadyExists = false;
                    var pscommandObject = new PSCommand();
                    pscommandObject.AddCommand("Get-Mailbox");
                    // The first Get-Mailbox only probes whether the user, identified by its object
                    // GUID, already has a mailbox.
                    pscommandObject.AddParameter("Identity", exchangeMailBox.UserObjectGuid.ToString());
                    powershellobject.Commands = pscommandObject;
                    powershellobject.Runspace = runspace;
                    // The runspace must be open and attached before the first Invoke; it stays
                    // open for all later commands until the using block disposes it.
                    runspace.Open();
                    var psOutput = powershellobject.Invoke();
                    var errorStream = powershellobject.Streams.Error;
                    // An error from the probe is not fatal. It is cleared, and the empty output
                    // then counts as "no mailbox yet".
                    if (errorStream != null && errorStream.Count > 0)
                    {
                        powershellobject.Streams.ClearStreams();
                    }

                    if (psOutput.Count > 0)
                    {
                        alreadyExists = true;
                    }

                    // Creating a mailbox that already exists returns null;
                    // SetUserAdAttrAndEmailAttr and UpdateUserAccountAd pass that null on to their
                    // callers.
                    if (toCreate && alreadyExists)
                    {
                        return null;
                    }

                    // An update for a user without a mailbox turns into a create. Example:
                    // inputToCreate false and no probe output set toCreate to true, so
                    // Enable-Mailbox runs below and a missing address raises an exception.
                    if (!toCreate && !alreadyExists)
                    {
                        toCreate = true;
                    }

                    if (!string.IsNullOrEmpty(exchangeMailBox.Emailaddress))
                    {
                        pscommandObject = new PSCommand();
                        // A new mailbox is enabled in the named database; an existing one only
                        // gets its primary address set. The database parameter is added for the
                        // enable case alone.
                        pscommandObject.AddCommand(!alreadyExists ? "Enable-Mailbox" : "Set-Mailbox");
                        pscommandObject.AddParameter("Identity", exchangeMailBox.UserObjectGuid.ToString());
                        if (!alreadyExists)
                        {
                            pscommandObject.AddParameter("Database", emaildatabasename);
                        }

                        pscommandObject.AddParameter("PrimarySmtpAddress", exchangeMailBox.Emailaddress);
                        powershellobject.Commands = pscommandObject;
                        powershellobject.Streams.ClearStreams();
                        psOutput = powershellobject.Invoke();
                        errorStream = powershellobject.Streams.Error;
                        // The first error record ends the method with an ArgumentException
                        // carrying its error id and exception text; later records in the same
                        // stream are not reported.
                        if (errorStream != null)
                        {
                            foreach (var errorRecord in errorStream)
                            {
                                throw new ArgumentException(
                                    errorRecord.FullyQualifiedErrorId + " \n" + errorRecord.Exception);
                            }
                        }

                        // When creating, an empty output from Enable-Mailbox is treated as failure
                        // even though no error record was written.
                        if (psOutput.Count == 0 && toCreate)
                        {
                            throw new ArgumentException("Mailbox not created", nameof(exchangeMailBox));
                        }
                    }
                    else if (toCreate && string.IsNullOrEmpty(exchangeMailBox.Emailaddress))
                    {
                        // A create needs an address; an update without one skips straight to the
                        // quota step.
                        throw new ArgumentException("Mailbox not created, E-Mail-Address is null or empty", nameof(exchangeMailBox));
                    }

                    // A second Set-Mailbox is prepared when an address was given or when an update
                    // carries a quota choice. Example: a create with an address but no quota
                    // setting adds no parameter beyond Identity, so setParameter stays false and
                    // nothing is invoked.
                    if (!string.IsNullOrEmpty(exchangeMailBox.Emailaddress) || (!toCreate && exchangeMailBox.UseDatabaseQuotaDefaults != null))
                    {
                        pscommandObject = new PSCommand();
                        pscommandObject.AddCommand("Set-Mailbox");
                        pscommandObject.AddParameter("Identity", exchangeMailBox.UserObjectGuid.ToString());

                        var setParameter = false;
                        if (!string.IsNullOrEmpty(exchangeMailBox.Emailaddress) && !toCreate)
                        {
                            // On an update, automatic address policy is switched off first, so the
                            // explicit address list set next is not replaced by policy-generated
                            // addresses.
                            pscommandObject.AddParameter("EmailAddressPolicyEnabled", false);
                            // The whole address list becomes this single entry; the upper-case
                            // "SMTP:" prefix marks it as the primary address. Any other proxy
                            // addresses the mailbox had are dropped.
                            pscommandObject.AddParameter("EmailAddresses", new[] { "SMTP:" + exchangeMailBox.Emailaddress });
                            setParameter = true;
                        }

                        // The quota flag is passed whenever it is set. The three limits follow
                        // only when database defaults are off, and each limit that is null is left
                        // out and keeps its current value.
                        if (exchangeMailBox.UseDatabaseQuotaDefaults != null)
                        {
                            pscommandObject.AddParameter("UseDatabaseQuotaDefaults", exchangeMailBox.UseDatabaseQuotaDefaults);
                            if (exchangeMailBox.UseDatabaseQuotaDefaults == false)
                            {
                                if (exchangeMailBox.ProhibitSendQuota != null)
                                {
                                    // Limits are passed as their ToString text, so the mail server
                                    // parses whatever format the ExchangeMailBox values print.
                                    pscommandObject.AddParameter("ProhibitSendQuota", exchangeMailBox.ProhibitSendQuota.ToString());
                                }

                                if (exchangeMailBox.ProhibitSendReceiveQuota != null)
                                {
                                    pscommandObject.AddParameter("ProhibitSendReceiveQuota", exchangeMailBox.ProhibitSendReceiveQuota.ToString());
                                }

                                if (exchangeMailBox.IssueWarningQuota != null)
                                {
                                    pscommandObject.AddParameter("IssueWarningQuota", exchangeMailBox.IssueWarningQuota.ToString());
                                }
                            }

                            setParameter = true;
                        }

                        // Only invoked when at least one real parameter was added, because a
                        // Set-Mailbox with only an Identity would change nothing.
                        if (setParameter)
                        {
                            powershellobject.Commands = pscommandObject;
                            powershellobject.Streams.ClearStreams();
                            powershellobject.Invoke();
                            errorStream = powershellobject.Streams.Error;
                            if (errorStream != null)
                            {
                                foreach (var errorRecord in errorStream)
                                {
                                    throw new ArgumentException(errorRecord.FullyQualifiedErrorId + " \n" + errorRecord.Exception);
                                }
                            }
                        }
                    }

                    // A final Get-Mailbox reads back the state after all changes. Unlike the first
                    // probe, an error here aborts with an exception.
                    pscommandObject = new PSCommand();
                    pscommandObject.AddCommand("Get-Mailbox");
                    pscommandObject.AddParameter("Identity", exchangeMailBox.UserObjectGuid.ToString());
                    powershellobject.Commands = pscommandObject;
                    powershellobject.Streams.ClearStreams();
                    psOutput = powershellobject.Invoke();
                    errorStream = powershellobject.Streams.Error;
                    if (errorStream != null)
                    {
                        foreach (var errorRecord in errorStream)
                        {
                            throw new ArgumentException(errorRecord.FullyQualifiedErrorId + " \n" + errorRecord.Exception);
                        }
                    }

                    // Only the mailbox properties are filled here; server and database names are
                    // copied from the inputs, not read back. If no mailbox is found, the empty
                    // AdUser created at the start is returned.
                    if (psOutput.Count > 0)
                    {
                        adUser.SetPropertiesPsObject(UserMailBoxProperties, psOutput[0], true);
                        adUser.ExchangeServerName = exchangeservername;
                        adUser.MailBoxDatabaseName = emaildatabasename;
                    }
                }
            }

            // The result holds mailbox data only; SetUserAdAttrAndEmailAttr overlays the directory
            // attributes afterwards.
            return adUser;
        }

        /// <summary>
        /// Fügt einen AD Benutzer in AD Gruppen hinzu
        /// </summary>
        /// <param name="userDn">AD Benutzer Distinguished Name</param>
        /// <param name="groups">AD Gruppen</param>
        /// <param name="networkCredential">Net Creds</param>
        /// <returns>Liste der AD Gruppen</returns>
        internal static List<AdGroup> AddAdUserToAdGroups(string userDn, List<AdGroup> groups, NetworkCredential networkCredential = null)
        {
            int primaryGroupId;
            var domain = networkCredential.GetDomainName();
            var newgroups = new List<AdGroup>();
            // Groups are bound under this same server prefix. When the credential names no domain,
            // the current machine's domain is used instead.
            var ldapurl = "LDAP://" + domain;
            if (string.IsNullOrEmpty(domain))
            {
                ldapurl = "LDAP://" + Domain.GetCurrentDomain().Name;
            }

            var userurl = ldapurl + "/" + userDn;
            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            using (var userentry = new DirectoryEntry(userurl, user, password))
            {
                // The primary group membership lives in the user's primaryGroupID, not in any
                // group's member attribute, so it cannot be changed through member values.
                primaryGroupId = (int)userentry.Properties["primaryGroupID"][0];
                // Any group whose PrimaryGroupToken equals the user's primaryGroupID rejects the
                // whole request before any group is touched. Example: primaryGroupID 1105 and one
                // requested group with token 1105 throw, and none of the other groups are changed.
                if (groups != null
                    && groups.Count > 0
                    && groups.Any(group => group.PrimaryGroupToken == primaryGroupId))
                {
                    throw new ArgumentException(
                        "The AD User cannot be added to the Group with 'PrimaryGroupToken' = '"
                        + primaryGroupId + "'",
                        nameof(groups));
                }
            }

            if (groups != null)
            {
                // Groups are updated in parallel, each with its own DirectoryEntry. The order of
                // the returned list therefore varies between runs.
                Parallel.ForEach<AdGroup>(groups, (group, state) =>
                    {
                        var groupurl = ldapurl;
                        if (group.Sid != null)
                        {
                            // Groups are addressed by SID in the "<SID=...>" binding form, so a
                            // group is found regardless of where it sits in the tree.
                            groupurl = groupurl + "/<SID=" + group.Sid + ">";
                        }
                        else
                        {
                            state.Break();
                            return;
                        }

                        using (var groupentry = new DirectoryEntry(groupurl, user, password))
                        {
                            // Groups that already list the user's DN are left alone and are not
                            // returned, so the result names only the groups actually changed.
                            if (!groupentry.Properties["member"].Contains(userDn))
                            {
                                groupentry.Properties["member"].Add(userDn);
                                groupentry.CommitChanges();
                                var newgroup = new AdGroup();
                                // Group properties are read back from the same entry after the
                                // commit, so the returned AdGroup already includes the new member.
                                newgroup.SetPropertiesDirectoryEntry(GetAdGroupProperties(), groupentry);
                                // List<T> is not thread-safe, so adds from the parallel loop are
                                // serialised on the list itself.
                                lock (newgroups)
                                {
                                    newgroups.Add(newgroup);
                                }
                            }
                        }
                    });
            }

            // Callers such as UpdateUserAccountAd rely on this list holding only changed groups
            // when they merge it into a user's group list.
            return newgroups;
        }

        /// <summary>
        /// Löscht ein AD Benutzer von AD Gruppen
        /// </summary>
        /// <param name="userDn">AD Benutzer Distinguished Name</param>
        /// <param name="groups">AD Gruppen</param>
        /// <param name="networkCredential">Net Creds</param>
        /// <returns>Liste der AD Gruppen</returns>
        internal static List<AdGroup> DeleteAdUserFromAdGroups(string userDn, List<AdGroup> groups, NetworkCredential networkCredential = null)
        {
            // Mirrors AddAdUserToAdGroups with removal in place of addition: same primary-group
            // check, same parallel loop, and only groups actually changed are returned.
            int primaryGroupId;
            var domain = networkCredential.GetDomainName();
            var delgroups = new List<AdGroup>();
            var ldapurl = "LDAP://" + domain;
            if (string.IsNullOrEmpty(domain))
            {
                ldapurl = "LDAP://" + Domain.GetCurrentDomain().Name;
            }

            var userurl = ldapurl + "/" + userDn;
            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            using (var userentry = new DirectoryEntry(userurl, user, password))
            {
                // The primary group cannot be left through the member attribute, so a request
                // naming it is rejected before any other group changes.
                primaryGroupId = (int)userentry.Properties["primaryGroupID"][0];
                if (groups != null
                    && groups.Count > 0
                    && groups.Any(group => group.PrimaryGroupToken == primaryGroupId))
                {
                    throw new ArgumentException(
                        "The AD User cannot be deleted from the Group with  'PrimaryGroupToken' = '"
                        + primaryGroupId + "'",
                        nameof(groups));
                }
            }

            if (groups != null)
            {
                Parallel.ForEach<AdGroup>(groups, (group, state) =>
                    {
                        var groupurl = ldapurl;
                        if (group.Sid != null)
                        {
                            groupurl = groupurl + "/<SID=" + group.Sid + ">";
                        }
                        else
                        {
                            state.Break();
                            return;
                        }

                        using (var groupentry = new DirectoryEntry(groupurl, user, password))
                        {
                            // Only groups that currently list the user's DN are changed and
                            // returned; naming a group the user is not in has no effect.
                            if (groupentry.Properties["member"].Contains(userDn))
                            {
                                groupentry.Properties["member"].Remove(userDn);
                                groupentry.CommitChanges();
                                var newgroup = new AdGroup();
                                newgroup.SetPropertiesDirectoryEntry(GetAdGroupProperties(), groupentry);
                                // Guards the shared result list against concurrent adds from the
                                // parallel loop.
                                lock (delgroups)
                                {
                                    delgroups.Add(newgroup);
                                }
                            }
                        }
                    });
            }

            return delgroups;
        }

        /// <summary>
        /// Orchestrates an update in a fixed order: attributes and mailbox, then group additions,
        /// then group removals, then the container move. The move comes last because it changes the
        /// DN that the group steps use.
        /// </summary>
        private static AdUser UpdateUserAccountAd(string domain, string emailserver, string emaildatabase, AdUser adUser, List<AdGroup> addingInGroups, List<AdGroup> deleteFromGroups, string user, string password)
        {
            AdUser updateduser;
            string distinguishedname;
            // The user is bound by its object GUID, which stays valid however the object is named
            // or placed.
            using (var adusertocheck = new DirectoryEntry("LDAP://" + domain + "/<GUID=" + adUser.Guid + ">", user, password))
            {
                // The parent's DN is the current container; it is captured before any change and
                // compared with adUser.Container at the end to decide whether to move.
                using (var adusersource = adusertocheck.Parent)
                {
                    distinguishedname = adusersource.Properties["distinguishedName"][0].ToString();
                }

                // Passes false for creation, but CreateOrUpdateMailBoxForAdUser still creates a
                // mailbox if the user has none.
                updateduser = SetUserAdAttrAndEmailAttr(
                    adusertocheck,
                    adUser,
                    false,
                    domain,
                    emailserver,
                    emaildatabase,
                    user,
                    password);
                // A null result stops the update before groups or container are touched.
                if (updateduser == null)
                {
                    return null;
                }

                // SetUserAdAttrAndEmailAttr may return a new object built from the mailbox read,
                // so the caller's group list is carried over before additions and removals adjust
                // it.
                updateduser.Groups = adUser.Groups;
                if (addingInGroups != null && addingInGroups.Count > 0)
                {
                    // The group helpers take a NetworkCredential, so one is rebuilt from the
                    // separate user, password and domain values.
                    var networkCredential = new NetworkCredential(user, password, domain);
                    var newgroups = AddAdUserToAdGroups(updateduser.UserDn, addingInGroups, networkCredential);
                    if (updateduser.Groups != null)
                    {
                        // Only newly joined groups whose SID string is not already in the user's
                        // list are added, so the list gets no duplicates. Example: the list holds
                        // groups with SIDs A and B, and A and C come back from the add step; only
                        // C is appended.
                        foreach (var group in
                            newgroups.Select(
                                adgroup =>
                                new { adgroup, isListed = updateduser.Groups.Any(mygroup => mygroup.Sid.ToString() == adgroup.Sid.ToString()) })
                                .Where(b => !b.isListed)
                                .Select(b => b.adgroup))
                        {
                            updateduser.AddGroup(group, true);
                        }
                    }
                }

                if (deleteFromGroups != null && deleteFromGroups.Count > 0)
                {
                    var networkCredential = new NetworkCredential(user, password, domain);
                    var delGroups = DeleteAdUserFromAdGroups(updateduser.UserDn, deleteFromGroups, networkCredential);
                    if (updateduser.Groups != null)
                    {
                        // Each removed group is matched to the user's own entry by SID string. The
                        // list is copied with ToList on every lookup, so RemoveGroup can change
                        // Groups while the lazy Select is still being enumerated.
                        foreach (var group in delGroups.Select(delgroup => updateduser.Groups.ToList().Find(i => i.Sid.ToString() == delgroup.Sid.ToString())))
                        {
                            updateduser.RemoveGroup(group);
                        }
                    }
                }
            }

            // An empty target container means "do not move", and the updated user is returned as
            // it stands.
            var adUserNewContainer = adUser.Container;
            if (string.IsNullOrEmpty(adUserNewContainer))
            {
                return updateduser;
            }

            // Containers are compared as DN strings ignoring case. A DN written with different
            // spacing or escaping counts as different and triggers a move.
            if (string.Compare(adUserNewContainer, distinguishedname, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                // MoveAdUser reloads the user from the directory without groups, so the group list
                // built above is copied onto the moved object.
                var movedUser = MoveAdUser(domain, updateduser.UserDn, adUserNewContainer, user, password);
                movedUser.Groups = updateduser.Groups;
                updateduser = movedUser;
            }

            return updateduser;
        }

        /// <summary>
        /// Sezt AD Benutzer und E-Mail Attributen in Verzeichnisdienst
        /// </summary>
        /// <param name="entry">DirectoryEntry des Benutzers</param>
        /// <param name="taskUser">Benutzer mit die Werten</param>
        /// <param name="toCreate">True zum ein anlegen von EMail Box für ADUser oder False für ändern</param>
        /// <param name="domain">Domain</param>
        /// <param name="emailserver">EMail Server</param>
        /// <param name="emaildatabase">EMail Datenbank</param>
        /// <param name="user">Benutzername</param>
        /// <param name="password">Password</param>
        /// <returns>AdUser</returns>
        internal static AdUser SetUserAdAttrAndEmailAttr(DirectoryEntry entry, AdUser taskUser, bool toCreate, string domain, string emailserver, string emaildatabase, string user, string password)
        {
            // The credential is rebuilt here because the mailbox step and SetUserAdAttributes both
            // take it in that form.
            var networkCredential = new NetworkCredential(user, password, domain);
            var props = taskUser;
            // A null user or entry yields null, the same signal used when a mailbox to be created
            // already exists.
            if (taskUser == null || entry == null)
            {
                return null;
            }

            // SetUserAdAttributes returns the very entry it was given, so this using disposes the
            // caller's DirectoryEntry when it ends; the caller must not use that entry afterwards.
            using (var userentry = SetUserAdAttributes(entry, taskUser, networkCredential))
            {
                // With a database name, the mail path runs. Without one, only directory attributes
                // are refreshed into the same AdUser object the caller passed in.
                if (emaildatabase != null)
                {
                    // Loading the just-written directory values into taskUser first gives
                    // ExchangeMailBox the current object GUID and attributes to take its identity
                    // and settings from.
                    props.SetPropertiesDirectoryEntry(AdUserProperties, userentry);
                    var exchangeMailBox = new ExchangeMailBox();
                    exchangeMailBox.SetExchangeMailBoxUsersProperties(taskUser);
                    // From here props is the object built from the mailbox read, no longer the
                    // caller's taskUser.
                    props = CreateOrUpdateMailBoxForAdUser(emailserver, emaildatabase, toCreate, exchangeMailBox, networkCredential);
                    if (props == null)
                    {
                        return null;
                    }

                    // The cache is refreshed after the mailbox step so attributes the mail server
                    // wrote to the user object are read back, not served stale from the cache.
                    userentry.RefreshCache(AdUserProperties.ToArray());
                    props.SetPropertiesDirectoryEntry(AdUserProperties, userentry);
                }
                else
                {
                    userentry.RefreshCache(AdUserProperties.ToArray());
                    props.SetPropertiesDirectoryEntry(AdUserProperties, userentry);
                }

                // The DN is taken from the entry after all writes, so a renamed object reports its
                // current DN.
                props.UserDn = (string)userentry.Properties["distinguishedName"][0];
            }

            return props;
        }

        /// <summary>
        /// Writes the given values in two commits: plain attributes first, then account-control
        /// flags and pwdLastSet, then sets the password last. The same entry object is returned to
        /// the caller.
        /// </summary>
        private static DirectoryEntry SetUserAdAttributes(DirectoryEntry inputuserentry, AdUser taskUser, NetworkCredential networkCredential)
        {
            var updateAccountControl = true;
            var userentry = inputuserentry;
            // Every attribute below is written only when a value is supplied. A null or empty
            // value leaves the directory value unchanged, so this method cannot clear an
            // attribute.
            if (!string.IsNullOrEmpty(taskUser.Description))
            {
                userentry.Properties["description"].Value = taskUser.Description;
            }

            if (taskUser.GetProxyAddresses() != null && taskUser.GetProxyAddresses().Length != 0)
            {
                userentry.Properties["proxyAddresses"].Value = taskUser.GetProxyAddresses();
            }

            if (!string.IsNullOrEmpty(taskUser.Scriptpath))
            {
                userentry.Properties["scriptPath"].Value = taskUser.Scriptpath;
            }

            if (!string.IsNullOrEmpty(taskUser.Voicetelephonenumber))
            {
                userentry.Properties["telephoneNumber"].Value = taskUser.Voicetelephonenumber;
            }

            // Zero is treated as "not supplied"; a non-zero value replaces the whole flag word
            // before the single flags below adjust it.
            if (taskUser.UserAccountControl != 0)
            {
                userentry.Properties["userAccountControl"].Value = taskUser.UserAccountControl;
            }

            if (!string.IsNullOrEmpty(taskUser.Samaccountname))
            {
                userentry.Properties["sAMAccountName"].Value = taskUser.Samaccountname;
            }

            if (!string.IsNullOrEmpty(taskUser.Displayname))
            {
                userentry.Properties["displayName"].Value = taskUser.Displayname;
            }

            if (!string.IsNullOrEmpty(taskUser.Emailaddress))
            {
                userentry.Properties["mail"].Value = taskUser.Emailaddress;
            }

            if (!string.IsNullOrEmpty(taskUser.Givenname))
            {
                userentry.Properties["givenName"].Value = taskUser.Givenname;
            }

            if (!string.IsNullOrEmpty(taskUser.Surname))
            {
                userentry.Properties["sn"].Value = taskUser.Surname;
            }

            if (!string.IsNullOrEmpty(taskUser.UserPrincipalName))
            {
                userentry.Properties["userPrincipalName"].Value = taskUser.UserPrincipalName;
            }

            // The first commit stores the plain attributes, so the flag word read next already
            // reflects any full value written above.
            userentry.CommitChanges();
            // Bit operations below start from the stored value, which keeps flags this method does
            // not manage.
            var userAccountControl = (int)userentry.Properties["userAccountControl"].Value;

            // 2 = ACCOUNTDISABLE, 64 = PASSWD_CANT_CHANGE, 65536 = DONT_EXPIRE_PASSWORD
            if (taskUser.Enabled == true)
            {
                // True clears bit 2 and false sets it; a null value leaves it as it was.
                // Example: a stored 512 becomes 514 when Enabled is false.
                userAccountControl &= ~(int)UacFlags.ACCOUNTDISABLE;
            }
            else if (taskUser.Enabled == false)
            {
                userAccountControl |= (int)UacFlags.ACCOUNTDISABLE;
            }

            // The cannot-change-password setting needs both the access-control change in
            // SetCantChangePassword and bit 64. A null value leaves both untouched.
            if (taskUser.Usercannotchangepassword != null)
            {
                if ((bool)taskUser.Usercannotchangepassword)
                {
                    if ((bool)taskUser.Usercannotchangepassword == updateAccountControl)
                    {
                        SetCantChangePassword(userentry, true);
                        userAccountControl |= (int)UacFlags.PASSWD_CANT_CHANGE;
                    }
                }
                else
                {
                    SetCantChangePassword(userentry, false);
                    userAccountControl &= ~(int)UacFlags.PASSWD_CANT_CHANGE;
                }
            }

            // A null value leaves bit 65536 as it was; true sets it and false clears it.
            if (taskUser.PasswordNeverExpires != null)
            {
                if ((bool)taskUser.PasswordNeverExpires)
                {
                    if ((bool)taskUser.PasswordNeverExpires == updateAccountControl)
                    {
                        userAccountControl |= (int)UacFlags.DONT_EXPIRE_PASSWD;
                    }
                }
                else
                {
                    userAccountControl &= ~(int)UacFlags.DONT_EXPIRE_PASSWD;
                }
            }

            // This block runs after the never-expires block and can override its bit. Example:
            // PasswordNeverExpires true and PasswordMustBeChangedNextLogon true first set bit
            // 65536 and then clear it, and pwdLastSet becomes 0.
            if (taskUser.PasswordMustBeChangedNextLogon != null)
            {
                if ((bool)taskUser.PasswordMustBeChangedNextLogon)
                {
                    if ((bool)taskUser.PasswordMustBeChangedNextLogon == updateAccountControl)
                    {
                        userAccountControl &= ~(int)UacFlags.DONT_EXPIRE_PASSWD;
                        // Writing 0 to pwdLastSet marks the password as expired, so the user must
                        // change it at the next logon.
                        userentry.Properties["pwdLastSet"].Value = 0;
                    }
                }
                else
                {
                    userAccountControl |= (int)UacFlags.DONT_EXPIRE_PASSWD;
                    // Writing -1 to pwdLastSet makes the directory stamp the current time, which
                    // lifts a pending forced change; bit 65536 is set along with it.
                    userentry.Properties["pwdLastSet"].Value = -1;
                }
            }

            // The second commit writes the flag word and pwdLastSet together.
            userentry.Properties["userAccountControl"].Value = userAccountControl;
            userentry.CommitChanges();
            // The password is set last, through the WinNT provider, using the sAMAccountName read
            // back after the commits, so a renamed account is addressed by its new name.
            if (!string.IsNullOrEmpty(taskUser.Password))
            {
                SetPassword(userentry.Properties["sAMAccountName"][0].ToString(), taskUser.Password, networkCredential);
            }

            // The returned object is the same entry that came in, still open and holding the
            // refreshed cache.
            return userentry;
        }

        private static void SetCantChangePassword(DirectoryEntry userentry, bool cantChangePassword)
        {
            // entsprechend(!) http://msdn.microsoft.com/en-us/library/windows/desktop/ms722989(v=VS.85).aspx
            //
            // das Recht "Passwort ändern" stellt LDAP Version 3.0 nicht zur Verfügung --> deshalb folgende Umgehung:
            // beim Anlegen eines Objekts erbt dieses von seinem Parent die ACEs
            // wird ein Recht "Passwort ändern" nicht vererbt, muss es bei AD-Objekt mit objectClass = user mit ADsRights = ExtendedRight, objectType = objectSidOfObject, AccessControlType = Allow/ Deny gesetzt werden.
            // um die Vererbung zu unterbinden (was für bereits existierende Objekte notwendig ist) muss entweder alle Vererbungen abgeschaltet werden oder nur die grünen Checks von AD-Objekt mit objectClass = user mit ADsRights = ExtendedRight, objectType = objectGuid, AccessControlType = Allow entfernt werden
            //
            // objectSidOfObject: Selbst (Self; SECURITY_PRINCIPAL_SELF_RID))
            var activeDirectorySecurity = userentry.ObjectSecurity;

            // World SID
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

            // Well-known SIDs in Windows-based environments
            // http://support.microsoft.com/kb/243330/de
            var self = new SecurityIdentifier(WellKnownSidType.SelfSid, null);
            var changePasswordRightGuid = new Guid("{AB721A53-1E2F-11D0-9819-00AA0040529B}"); // GUID für UserCantChangePassword-Recht auf Benutzerobjekten

            // http://msdn.microsoft.com/en-us/library/ms684055(v=VS.85).aspx
            // http://msdn.microsoft.com/de-de/library/ms684024(v=VS.85).aspx
            ActiveDirectoryAccessRule everyoneAllowActiveDirectoryAccessRule = new ActiveDirectoryAccessRule(
                everyone,
                ActiveDirectoryRights.ExtendedRight,
                AccessControlType.Allow,
                changePasswordRightGuid);
            // Rules are built for both Everyone and Self, each once as Allow and once as Deny, all
            // for the same extended right.
            ActiveDirectoryAccessRule selfAllowActiveDirectoryAccessRule = new ActiveDirectoryAccessRule(
                self,
                ActiveDirectoryRights.ExtendedRight,
                AccessControlType.Allow,
                changePasswordRightGuid);
            ActiveDirectoryAccessRule everyoneDenyActiveDirectoryAccessRule = new ActiveDirectoryAccessRule(
                everyone,
                ActiveDirectoryRights.ExtendedRight,
                AccessControlType.Deny,
                changePasswordRightGuid);
            ActiveDirectoryAccessRule selfDenyActiveDirectoryAccessRule = new ActiveDirectoryAccessRule(
                self,
                ActiveDirectoryRights.ExtendedRight,
                AccessControlType.Deny,
                changePasswordRightGuid);
            // For each principal, the opposite rule is removed by exact match and the wanted one
            // is added. Calling this repeatedly with the same value therefore does not pile up
            // conflicting entries.
            if (!cantChangePassword)
            {
                activeDirectorySecurity.RemoveAccessRuleSpecific(everyoneDenyActiveDirectoryAccessRule);
                activeDirectorySecurity.AddAccessRule(everyoneAllowActiveDirectoryAccessRule);
                activeDirectorySecurity.RemoveAccessRuleSpecific(selfDenyActiveDirectoryAccessRule);
                activeDirectorySecurity.AddAccessRule(selfAllowActiveDirectoryAccessRule);
            }
            else
            {
                activeDirectorySecurity.RemoveAccessRuleSpecific(everyoneAllowActiveDirectoryAccessRule);
                activeDirectorySecurity.AddAccessRule(everyoneDenyActiveDirectoryAccessRule);
                activeDirectorySecurity.RemoveAccessRuleSpecific(selfAllowActiveDirectoryAccessRule);
                activeDirectorySecurity.AddAccessRule(selfDenyActiveDirectoryAccessRule);
            }

            // The changed security descriptor is committed on its own, before the caller commits
            // the account-control flags.
            userentry.CommitChanges();
        }

        /// <summary>
        /// Verschiebt eine AD-Benutzer
        /// </summary>
        /// <param name="domain">Domaene</param>
        /// <param name="fromuser">Aktueller Distinguished Name</param>
        /// <param name="zielcontainer">Domänenrelativer Name des Zielcontainers</param>
        /// <param name="user">Benutzername für Zugriff auf AD</param>
        /// <param name="password">Passwort für Zugriff auf AD</param>
        /// <returns>AdUser</returns>
        private static AdUser MoveAdUser(string domain, string fromuser, string zielcontainer, string user, string password)
        {
            // Returns null when there is no source DN or target container; UpdateUserAccountAd
            // only calls this with a non-empty container.
            if ((fromuser == null) || (string.IsNullOrEmpty(zielcontainer)))
            {
                return null;
            }

            AdUser movedAdUser;
            Guid userGuid;

            using (var toEntry = new DirectoryEntry("LDAP://" + domain + "/" + zielcontainer, user, password))
            {
                using (var fromEntry = new DirectoryEntry("LDAP://" + domain + "/" + fromuser, user, password))
                {
                    // The GUID is captured before the move because the DN-based path no longer
                    // resolves afterwards.
                    userGuid = fromEntry.Guid;
                    // MoveTo changes the object's DN on the server; its GUID stays the same.
                    fromEntry.MoveTo(toEntry);
                }

                // The moved user is re-bound by GUID so the new DN and attributes come from the
                // directory, not from the old entry.
                using (var newUserEntry = new DirectoryEntry("LDAP://" + domain + "/<GUID=" + userGuid + ">", user, password))
                {
                    movedAdUser = new AdUser();
                    // Only AdUserProperties and the DN are loaded; groups are not, and the caller
                    // copies them over.
                    movedAdUser.SetPropertiesDirectoryEntry(AdUserProperties, newUserEntry);
                    movedAdUser.UserDn = (string)newUserEntry.Properties["distinguishedName"][0];
                    return movedAdUser;
                }
            }
        }

        /// <summary>
        /// Holt ein AD-Benutzer
        /// </summary>
        /// <param name="inputkeys">Eingabeattribut</param>
        /// <param name="attributesToLoad">Attr die geladen werden sollen. Wenn null dann nur Standardattr</param>
        /// <param name="withGroupsMember">Mit Mitglieder</param>
        /// <param name="networkCredential">Net Creds</param>
        internal static AdUser GetAdUser(
            SingleKeyAttribute inputkeys,
            List<string> attributesToLoad = null,
            ObjectsMember withGroupsMember = ObjectsMember.Direct,
            NetworkCredential networkCredential = null)
        {
            var domain = networkCredential.GetDomainName();
            // The key check comes after the domain lookup, so a null key is only reported once the
            // credential has been read.
            if (inputkeys == null)
            {
                throw new ArgumentNullException(nameof(inputkeys));
            }

            var props = new AdUser();
            var searchNamingContexts = "LDAP://" + domain;
            if (string.IsNullOrEmpty(domain))
            {
                searchNamingContexts = "LDAP://" + Domain.GetCurrentDomain().Name;
            }

            // Lookup precedence is GUID, then SID, then logon name. GUID and SID bind the search
            // root directly to the object; a logon name searches the domain with a filter. A key
            // with none of them returns null.
            var searchFilter = "";
            if (!inputkeys.Guid.Equals(Guid.Empty))
            {
                searchNamingContexts = searchNamingContexts + "/<GUID=" + inputkeys.Guid + ">";
            }
            else if (inputkeys.Sid != null)
            {
                searchNamingContexts = searchNamingContexts + "/<SID=" + inputkeys.Sid + ">";
            }
            else if (!string.IsNullOrEmpty(inputkeys.Logonname))
            {
                // The logon name is escaped before entering the filter, so characters such as * or
                // ( are matched literally and cannot widen the search.
                searchFilter = "(&(objectCategory=person)(objectClass=user)(sAMAccountName=" + EscapeLdapFilterValue(inputkeys.Logonname) + "))";
            }
            else
            {
                return null;
            }

            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();

            using (var entry = new DirectoryEntry(searchNamingContexts, user, password))
            using (var searcher = new DirectorySearcher(entry))
            {
                // A caller-supplied list replaces the default set entirely, so group resolution
                // below happens only if that list includes "memberOf".
                if (attributesToLoad != null && attributesToLoad.Count > 0)
                {
                    foreach (var i in attributesToLoad)
                    {
                        searcher.PropertiesToLoad.Add(i);
                    }
                }
                else
                {
                    foreach (var i in AdUserProperties)
                    {
                        searcher.PropertiesToLoad.Add(i);
                    }
                }

                // The DN is always loaded because UserDn is read from the result even when a
                // caller list omits it.
                searcher.PropertiesToLoad.Add("distinguishedName");
                // The filter is set only for logon names; with a GUID or SID the searcher keeps
                // its default filter over the object the root is already bound to.
                if (!string.IsNullOrEmpty(inputkeys.Logonname))
                {
                    searcher.Filter = searchFilter;
                }

                // A user not found yields null here, not an exception as in DeleteAdUser.
                var result = searcher.FindOne();
                if (result == null)
                {
                    return null;
                }

                props = new AdUser(result);
                props.UserDn = result.Properties["distinguishedName"][0].ToString();
                using (var directoryEntry = result.GetDirectoryEntry())
                using (var directoryEntryParent = directoryEntry.Parent)
                {
                    // The parent's DN becomes Container, the value UpdateUserAccountAd later
                    // compares to decide on a move.
                    props.Container = directoryEntryParent.Properties["distinguishedName"][0].ToString();
                }

                // Membership is resolved only when memberOf was requested; otherwise the user is
                // returned with no groups.
                if (!searcher.PropertiesToLoad.Contains("memberOf"))
                {
                    return props;
                }

                var memberOfCount = result.Properties["memberOf"].Count;
                switch (withGroupsMember)
                {
                    // Direct resolves the groups named in memberOf through GetAdUsersOrGroups and
                    // then adds the primary group, which memberOf does not include. Other
                    // ObjectsMember values skip group resolution.
                    case ObjectsMember.Direct:
                        if (memberOfCount > 0)
                        {
                            var adFilter = new AdFilter();
                            foreach (string s in result.Properties["memberOf"])
                            {
                                adFilter.SpecialParametersFromAdFilter.DistinguishedNames.Add(s);
                            }

                            var adUsersOrGroups = new GetAdUsersOrGroups(UserOrGroup.Group);
                            var adUsersOrGroupsObjects = adUsersOrGroups.GetAdUsersOrGroupsObjects(adFilter, null, null, networkCredential);
                            props.Groups = adUsersOrGroupsObjects.AdGroupsProperties.Objects.AsReadOnly();
                        }

                        // Runs even when memberOf is empty, so a user with no group entries still
                        // gets the primary group.
                        props = GetTokenGroups(props, result, networkCredential);
                        break;
                    // Nested asks the directory for every group containing the user at any depth,
                    // then adds all tokenGroups entries.
                    case ObjectsMember.Nested:
                        if (memberOfCount > 0)
                        {
                            // GetUsersGroups searches by the DN, so UserDn must be set before this
                            // call.
                            props.Groups = GetUsersGroups(props.UserDn, networkCredential).AsReadOnly();
                        }

                        props = GetTokenGroups(props, result, networkCredential, ObjectsMember.Nested);
                        break;
                }
            }

            return props;
        }

        /// <summary>
        /// Prüft, ob ein AD-Benutzer Mitglied in einer Gruppe ist
        /// </summary>
        /// <param name="groupkeys">Identifizierung einer Gruppe</param>
        /// <param name="inputuserkeys">Identifizierung des Benutzers</param>
        /// <param name="networkCredential">Net Creds</param>
        internal static bool IsAdUserMemberOfAdGroup(
            SingleKeyAttribute groupkeys,
            SingleKeyAttribute inputuserkeys = null,
            NetworkCredential networkCredential = null)
        {
            // The user key is required; the group key is read without a null check.
            var domain = networkCredential.GetDomainName();
            var userkeys = inputuserkeys;
            if (inputuserkeys == null)
            {
                throw new ArgumentNullException(nameof(inputuserkeys));
            }

            var ldapserver = "LDAP://" + domain;
            if (string.IsNullOrEmpty(domain))
            {
                ldapserver = "LDAP://" + Domain.GetCurrentDomain().Name;
            }

            // The user must be identified by GUID or SID; a logon name alone gives false without
            // any directory query.
            if (!userkeys.Guid.Equals(Guid.Empty))
            {
                ldapserver = ldapserver + "/<GUID=" + userkeys.Guid + ">";
            }
            else if (userkeys.Sid != null)
            {
                ldapserver = ldapserver + "/<SID=" + userkeys.Sid + ">";
            }
            else
            {
                return false;
            }

            var searchFilter = "";
            // The group key becomes a transitive memberOf match, so the user counts as a member
            // through nested groups too. A group key with neither GUID nor SID gives false.
            if (!groupkeys.Guid.Equals(Guid.Empty))
            {
                searchFilter = searchFilter + "(memberOf:1.2.840.113556.1.4.1941:=<GUID=" + groupkeys.Guid + ">)";
            }
            else if (groupkeys.Sid != null)
            {
                searchFilter = searchFilter + "(memberOf:1.2.840.113556.1.4.1941:=<SID=" + groupkeys.Sid + ">)";
            }
            else
            {
                return false;
            }

            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();

            using (var aduserOrGroupEntry = new DirectoryEntry(ldapserver, user, password))
            {
                var isMember = false;
                using (var directorySearcher = new DirectorySearcher(aduserOrGroupEntry))
                {
                    // The search runs from the user object itself. A hit means the user matches
                    // the filter, i.e. belongs to the group directly or through nesting.
                    directorySearcher.ReferralChasing = ReferralChasingOption.All;
                    directorySearcher.SearchScope = SearchScope.Subtree;
                    directorySearcher.Filter = searchFilter;
                    directorySearcher.PropertiesToLoad.Add("objectSid");
                    if (directorySearcher.FindOne() != null)
                    {
                        isMember = true;
                    }
                }

                // Only consulted when the first search found nothing; tokenGroups also carries the
                // primary group, which memberOf does not hold.
                if (!isMember
                    && aduserOrGroupEntry.Properties["tokenGroups"] != null)
                {
                    // Attribut explizit anfordern
                    aduserOrGroupEntry.RefreshCache(new[] { "tokenGroups" });

                    // Gruppen iterieren
                    for (var i = 0; i < aduserOrGroupEntry.Properties["tokenGroups"].Count; i++)
                    {
                        // Each tokenGroups value is a binary SID. It is turned into a
                        // SecurityIdentifier and resolved to a group with one directory lookup, so
                        // a user in many groups costs many round trips here.
                        var sid = new SecurityIdentifier((byte[])aduserOrGroupEntry.Properties["tokenGroups"][i], 0);
                        var keys = new SingleKeyAttribute();
                        keys.Sid = sid;
                        AdGroup result;
                        if (keys.Sid != null)
                        {
                            // SID des Objekts angegeben
                            result = GetAdGroup(keys.Sid, null, ObjectsMember.None, networkCredential);
                        }
                        else if (keys.Logonname != null)
                        {
                            // sonst: sAMAccountName des Objekts angegeben
                            result = GetAdGroup(keys.Logonname, null, ObjectsMember.None, networkCredential);
                        }
                        else
                        {
                            result = GetAdGroup(keys.Guid, null, ObjectsMember.None, networkCredential);
                        }

                        // With a GUID in the group key, only GUIDs are compared and the SID check
                        // below is not reached for that group.
                        if (!groupkeys.Guid.Equals(Guid.Empty))
                        {
                            if (!result.Guid.Equals(groupkeys.Guid))
                            {
                                continue;
                            }

                            isMember = true;
                            break;
                        }

                        if (groupkeys.Sid != null && Equals(result.Sid, groupkeys.Sid))
                        {
                            isMember = true;
                            break;
                        }
                    }
                }

                // The entry and searcher are disposed before the result leaves the method.
                return isMember;
            }
        }

        /// <summary>
        /// Holt Liste der Gruppen von dem AD-Benutzer
        /// </summary>
        /// <param name="distinguishedname">DistinguishedName des Benutzers</param>
        /// <param name="networkCredential">Net Creds</param>
        private static List<AdGroup> GetUsersGroups(string distinguishedname, NetworkCredential networkCredential = null)
        {
            // The DN-based variant of nested group lookup: every group that contains the user
            // directly or through nesting, in one subtree search.
            var domain = networkCredential.GetDomainName();
            var groupsOfUsers = new List<AdGroup>();
            var ldapserver = "LDAP://" + domain;
            if (string.IsNullOrEmpty(domain))
            {
                ldapserver = "LDAP://" + Domain.GetCurrentDomain().Name;
            }

            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();

            using (var aduserOrGroupEntry = new DirectoryEntry(ldapserver, user, password))
            using (var directorySearcher = new DirectorySearcher(aduserOrGroupEntry))
            {
                // The DN is escaped because real DNs may contain parentheses or backslashes that
                // would otherwise break the filter.
                var searchFilter = "(member:1.2.840.113556.1.4.1941:=" + EscapeLdapFilterValue(distinguishedname) + ")";
                directorySearcher.SearchScope = SearchScope.Subtree;
                directorySearcher.ReferralChasing = ReferralChasingOption.All;
                directorySearcher.Filter = searchFilter;
                // Same attribute set as GetAdGroupProperties; both lists must change together so
                // groups load the same way on every path.
                var searchProperties = new List<string>
                                           {
                                               "description",
                                               "groupType",
                                               "distinguishedName",
                                               "name",
                                               "objectSid",
                                               "objectGUID",
                                               "primaryGroupToken",
                                               "member"
                                           };
                foreach (var i in searchProperties)
                {
                    directorySearcher.PropertiesToLoad.Add(i);
                }

                // The primary group is not found here, because no group lists its primary members
                // in member; GetTokenGroups adds it separately.
                var results = directorySearcher.FindAll();
                foreach (SearchResult result in results)
                {
                    var groupOfUser = new AdGroup(result);
                    groupsOfUsers.Add(groupOfUser);
                }
            }

            return groupsOfUsers;
        }

        /// <summary>
        /// Adds groups to a user already read by GetAdUser and removes duplicates. Direct adds only
        /// the primary group; Nested adds every group in tokenGroups.
        /// </summary>
        private static AdUser GetTokenGroups(AdUser props, SearchResult result, NetworkCredential networkCredential, ObjectsMember objectsmember = ObjectsMember.Direct)
        {
            using (var uentry = result.GetDirectoryEntry())
            {
                if (objectsmember == ObjectsMember.Direct)
                {
                    // The primary group is known only by its relative id in primaryGroupID, so its
                    // SID has to be built from the user's own SID.
                    var primaryGroupId = (int)uentry.Properties["primaryGroupID"][0];

                    // own SID
                    var ownsid = new byte[props.Sid.BinaryLength];
                    // props.Sid must already be loaded, so this path relies on objectSid having
                    // been among the requested attributes.
                    props.Sid.GetBinaryForm(ownsid, 0);

                    // primary group objectSid
                    // siehe auch http://support.microsoft.com/kb/297951?hl=de
                    var sid = new SecurityIdentifier(ProviderUtils.CreatePrimaryGroupSid(ownsid, primaryGroupId), 0);
                    // ProviderUtils.CreatePrimaryGroupSid turns the user's binary SID and
                    // primaryGroupID into the SID that is then looked up as a group.
                    var keys = new SingleKeyAttribute();
                    keys.Sid = sid;
                    AdGroup agroup;
                    if (keys.Sid != null)
                    {
                        agroup = GetAdGroup(keys.Sid, null, ObjectsMember.None, networkCredential);
                    }
                    else if (keys.Logonname != null)
                    {
                        agroup = GetAdGroup(keys.Logonname, null, ObjectsMember.None, networkCredential);
                    }
                    else
                    {
                        agroup = GetAdGroup(keys.Guid, null, ObjectsMember.None, networkCredential);
                    }

                    // The primary group may already be in the list from memberOf, so the list is
                    // deduplicated right after.
                    props.AddGroup(agroup, false);
                    props.GroupsDistinct();
                    return props;
                }

                // Attribut explizit anfordern
                uentry.RefreshCache(new[] { "tokenGroups" });

                // Gruppen iterieren
                for (var i = 0; i < uentry.Properties["tokenGroups"].Count; i++)
                {
                    // SID aus Byteweert des tokengroups-Attribut erstellen
                    var sid = new SecurityIdentifier((byte[])uentry.Properties["tokenGroups"][i], 0);
                    // Nested mode resolves every tokenGroups SID with its own GetAdGroup call; the
                    // cost grows with the number of groups.
                    var keys = new SingleKeyAttribute();
                    keys.Sid = sid;

                    AdGroup agroup;
                    if (keys.Sid != null)
                    {
                        // SID des Objekts angegeben
                        agroup = GetAdGroup(keys.Sid, null, ObjectsMember.None, networkCredential);
                    }
                    else if (keys.Logonname != null)
                    {
                        // sonst: sAMAccountName des Objekts angegeben
                        agroup = GetAdGroup(keys.Logonname, null, ObjectsMember.None, networkCredential);
                    }
                    else
                    {
                        agroup = GetAdGroup(keys.Guid, null, ObjectsMember.None, networkCredential);
                    }

                    props.AddGroup(agroup, false);
                }

                // Groups found both through GetUsersGroups and tokenGroups are merged into one
                // entry each here.
                props.GroupsDistinct();
                return props;
            }
        }

        /// <summary>
        /// Setzt AD-Benutzerkennwort
        /// </summary>
        /// <param name="username">Benutzername</param>
        /// <param name="password">Benutzerkennwort</param>
        /// <param name="networkCredential">Net Creds</param>
        private static void SetPassword(string username, string password, NetworkCredential networkCredential = null)
        {
            // Each credential part is used only when non-empty; a missing domain falls back to the
            // current machine's domain below.
            string domain = null;
            string user = null;
            string userpw = null;
            if (networkCredential != null)
            {
                if (!string.IsNullOrEmpty(networkCredential.Domain))
                {
                    domain = networkCredential.Domain;
                }

                if (!string.IsNullOrEmpty(networkCredential.UserName))
                {
                    user = networkCredential.UserName;
                }

                if (!string.IsNullOrEmpty(networkCredential.Password))
                {
                    userpw = networkCredential.Password;
                }
            }

            if (string.IsNullOrEmpty(domain))
            {
                domain = Domain.GetCurrentDomain().Name;
            }

            // The WinNT provider binds by domain and sAMAccountName with the ",User" class suffix.
            // Its setpassword method replaces the password without needing the old one.
            using (var de = new DirectoryEntry("WinNT://" + domain + "/" + username + ",User", user, userpw))
            {
                // The credentials are applied again on the entry itself when a user name is
                // present, so the same account that opened the entry performs the password change.
                if (!string.IsNullOrEmpty(user))
                {
                    de.Username = user;
                    de.Password = userpw;
                }

                // WinNT: suportiert als UserName Formate u.a. LoginNamen bzw. WinNT-Pfad-Formate (domain\Login-Name; domain/Login-Name; machine\Login-Name; machine/Login-Name) aber nicht User Principal Names
                de.Invoke("setpassword", new object[] { password });
                de.CommitChanges();
            }
        }

        /// <summary>
        /// Gets the domain partitions.
        /// </summary>
        /// <returns>the domain partitions.</returns>
        internal static List<string> GetDomainPartitions(NetworkCredential networkCredential = null)
        {
            // Collects the partition names of every domain controller in the named domain, each
            // name once.
            var domain = networkCredential.GetDomainName();
            var partitionNames = new List<string>();
            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            using (
                var objDomain =
                    Domain.GetDomain(
                        new DirectoryContext(DirectoryContextType.Domain, domain, user, password)))
            {
                // SelectMany is lazy, so the Contains check sees partitions added from earlier
                // controllers. Example: two controllers holding the same three partitions yield
                // three names, not six.
                foreach (var partition in
                    objDomain.DomainControllers.Cast<DomainController>()
                        .SelectMany(
                            dc => dc.Partitions.Cast<object>().Where(partition => !partitionNames.Contains(partition.ToString()))))
                {
                    partitionNames.Add(partition.ToString());
                }
            }

            return partitionNames;
        }

        /// <summary>
        /// Holt Verzeichnisse aus dem AD
        /// </summary>
        /// <param name="isReferralChasingOptionAll">flag für Schleife im AD</param>
        /// <param name="networkCredential">Net Creds</param>
        /// <returns>List mit distinguishedName</returns>
        internal static List<string> GetOrganisationUnits(bool isReferralChasingOptionAll = false, NetworkCredential networkCredential = null)
        {
            var domain = networkCredential.GetDomainName();
            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            var organisationUnitAdsPaths = new List<string>();

            using (var entry = new DirectoryEntry("LDAP://" + domain, user, password))
            using (var searcher = new DirectorySearcher(entry))
            {
                // Finds every organisational unit at any depth under the domain root.
                searcher.Filter = "(objectCategory=organizationalUnit)";
                searcher.SearchScope = SearchScope.Subtree;
                // Referrals are followed only on request, so by default OUs in other domains are
                // not reached.
                if (isReferralChasingOptionAll)
                {
                    searcher.ReferralChasing = ReferralChasingOption.All;
                }

                try
                {
                    foreach (SearchResult result in searcher.FindAll())
                    {
                        // The value stored is the ADsPath of each result, an LDAP URL, not a bare
                        // distinguished name.
                        organisationUnitAdsPaths.Add(result.Path);
                    }
                }
                catch (ArgumentException exception)
                {
                    // Search failures of these two kinds are swallowed, and OUs collected before
                    // the failure are still returned. A message box appears only when the
                    // AdExceptions environment variable exists.
                    if (Environment.GetEnvironmentVariable("AdExceptions") != null)
                    {
                        MessageBox.Show(exception.ToString());
                    }
                }
                catch (COMException exception)
                {
                    if (Environment.GetEnvironmentVariable("AdExceptions") != null)
                    {
                        MessageBox.Show(exception.ToString());
                    }
                }
            }

            return organisationUnitAdsPaths;
        }

        /// <summary>
        /// Holt Container aus dem AD
        /// </summary>
        /// <param name="networkCredential">Net Creds</param>
        /// <returns>List mit Container</returns>
        internal static List<string> GetContainers(NetworkCredential networkCredential = null)
        {
            var domain = networkCredential.GetDomainName();
            var listofcontainers = new List<string>();
            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            using (var entry = new DirectoryEntry("LDAP://" + domain, user, password))
            using (var searcher = new DirectorySearcher(entry))
            {
                searcher.Filter = "(objectClass=container)";
                // OneLevel returns only containers directly under the domain root, not nested
                // ones.
                searcher.SearchScope = SearchScope.OneLevel;
                // As with GetOrganisationUnits, the values are ADsPaths, not bare distinguished
                // names.
                listofcontainers.AddRange(from SearchResult result in searcher.FindAll() select result.Path);
            }

            return listofcontainers;
        }

        /// <summary>
        /// Holt die Mail Datenbanken
        /// </summary>
        /// <param name="inputldapserverroot">LDAPServerRoot</param>
        /// <param name="networkCredential">Net Creds</param>
        /// <returns>Liste von Exchange Datenbanken</returns>
        /// <exception cref="ArgumentException">Wenn inputldapserverroot falsch angegeben wird, kann man die Mail Datenbanken nicht holen</exception>
        internal static List<ExchangeDatabase> GetExchangeDatabases(string inputldapserverroot = null, NetworkCredential networkCredential = null)
        {
            var domain = networkCredential.GetDomainName();
            var ldapserverroot = inputldapserverroot;
            var exchangeDatabases = new Dictionary<string, ExchangeDatabase>();
            string rootdsepath;
            // Without a server, RootDSE is read from the default domain controller; with one, from
            // that server.
            if (string.IsNullOrEmpty(ldapserverroot))
            {
                rootdsepath = "LDAP://RootDSE";
            }
            else
            {
                rootdsepath = "LDAP://" + ldapserverroot + "/RootDSE";
            }

            string domaindistinguishedname;
            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            // The forest root domain's DN is the filter below: only databases and servers whose DN
            // contains it are kept.
            if (!string.IsNullOrEmpty(ldapserverroot))
            {
                using (var domainex = Domain.GetDomain(new DirectoryContext(DirectoryContextType.DirectoryServer, ldapserverroot, user, password)))
                {
                    domaindistinguishedname = ProviderUtils.GetAdDistinguishedName(domainex.Forest.RootDomain.Name);
                }
            }
            else
            {
                using (var domainex = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domain, user, password)))
                {
                    domaindistinguishedname = ProviderUtils.GetAdDistinguishedName(domainex.Forest.RootDomain.Name);
                }
            }

            using (var rootdse = new DirectoryEntry(rootdsepath, user, password))
            {
                // Without a configuration naming context, an empty list is returned rather than an
                // error.
                if (rootdse.Properties["configurationNamingContext"] != null && rootdse.Properties["configurationNamingContext"].Count > 0)
                {
                    using (var configurationnamingcontext = new DirectoryEntry((ldapserverroot != null ? "LDAP://" + ldapserverroot + "/" : "LDAP://") + rootdse.Properties["configurationNamingContext"][0], user, password))
                    using (var databasesearcher = new DirectorySearcher(configurationnamingcontext))
                    {
                        // Mail databases are searched in the configuration partition, paged 1000
                        // at a time and following referrals.
                        databasesearcher.Filter = "(objectClass=msExchMDB)";
                        databasesearcher.PropertiesToLoad.Add("distinguishedName");
                        databasesearcher.PropertiesToLoad.Add("adspath");
                        databasesearcher.PropertiesToLoad.Add("Name");
                        databasesearcher.PropertiesToLoad.Add("homeMTA");
                        databasesearcher.PropertiesToLoad.Add("homeMTB");
                        databasesearcher.PropertiesToLoad.Add("legacyExchangeDn");
                        databasesearcher.PropertiesToLoad.Add("msExchowningServer");
                        databasesearcher.PropertiesToLoad.Add("msExchMasterServerorAvailabilityGroup");
                        databasesearcher.PropertiesToLoad.Add("msExchHomeServerName");
                        databasesearcher.ReferralChasing = ReferralChasingOption.All;
                        databasesearcher.PageSize = 1000;
                        databasesearcher.SearchScope = SearchScope.Subtree;
                        foreach (SearchResult result in databasesearcher.FindAll())
                        {
                            // The containment test ignores case; a database outside the forest
                            // root domain's naming context is skipped.
                            if (result.Properties["distinguishedName"][0].ToString().IndexOf(domaindistinguishedname, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                var exchangeDatabase = new ExchangeDatabase
                                {
                                    MailboxDbDistinguishedName = result.Properties["distinguishedName"][0].ToString(),
                                    MailboxDbName = result.Properties["Name"][0].ToString()
                                };
                                // All four values below go into HomeMailbox; the last one present
                                // wins, and adspath is checked last.
                                if (result.Properties["homeMTA"] != null && result.Properties["homeMTA"].Count > 0)
                                {
                                    exchangeDatabase.HomeMailbox = result.Properties["homeMTA"][0].ToString();
                                }

                                if (result.Properties["msExchHomeServerName"] != null && result.Properties["msExchHomeServerName"].Count > 0)
                                {
                                    exchangeDatabase.HomeMailbox = result.Properties["msExchHomeServerName"][0].ToString();
                                }

                                if (result.Properties["homeMTB"] != null && result.Properties["homeMTB"].Count > 0)
                                {
                                    exchangeDatabase.HomeMailbox = result.Properties["homeMTB"][0].ToString();
                                }

                                if (result.Properties["adspath"] != null && result.Properties["adspath"].Count > 0)
                                {
                                    exchangeDatabase.HomeMailbox = result.Properties["adspath"][0].ToString();
                                }

                                if (result.Properties["legacyExchangeDn"] != null && result.Properties["legacyExchangeDn"].Count > 0)
                                {
                                    exchangeDatabase.LegacyExchangeDn = result.Properties["legacyExchangeDn"][0].ToString();
                                }

                                if (result.Properties["msExchowningServer"] != null && result.Properties["msExchowningServer"].Count > 0)
                                {
                                    exchangeDatabase.MsExchOwningServer = result.Properties["msExchowningServer"][0].ToString();
                                }

                                if (result.Properties["msExchMasterServerorAvailabilityGroup"] != null && result.Properties["msExchMasterServerorAvailabilityGroup"].Count > 0)
                                {
                                    exchangeDatabase.MsExchMasterServerOrAvailabilityGroup = result.Properties["msExchMasterServerorAvailabilityGroup"][0].ToString();
                                }

                                // Databases are keyed by DN, so the same database reached twice
                                // would make Add throw.
                                exchangeDatabases.Add(exchangeDatabase.MailboxDbDistinguishedName, exchangeDatabase);
                            }
                        }

                        // Servers are read only when at least one database was found.
                        if (exchangeDatabases.Count > 0)
                        {
                            using (var serversearcher = new DirectorySearcher(configurationnamingcontext))
                            {
                                serversearcher.Filter = "(&(objectClass=msExchExchangeServer))";
                                serversearcher.PropertiesToLoad.Add("adspath");
                                serversearcher.PropertiesToLoad.Add("Name");
                                serversearcher.PropertiesToLoad.Add("distinguishedName");
                                serversearcher.PageSize = 1000;
                                serversearcher.ReferralChasing = ReferralChasingOption.All;
                                serversearcher.SearchScope = SearchScope.Subtree;
                                foreach (SearchResult result in serversearcher.FindAll())
                                {
                                    // Only servers inside the forest root domain that have a name
                                    // are matched to databases.
                                    if (result.Properties["distinguishedName"][0].ToString().ToLower().Contains(domaindistinguishedname.ToLower())
                                        && result.Properties["Name"] != null && result.Properties["Name"].Count > 0)
                                    {
                                        // The keys are copied first because writing a value
                                        // through the indexer while enumerating the dictionary's
                                        // own keys would invalidate the enumerator.
                                        var databasesLocal = exchangeDatabases.Keys.ToList();
                                        // The trailing comma stops a shorter name from matching a
                                        // longer one. Example: server "MX1" gives "mx1,", which
                                        // occurs in a DN with "CN=MX1," but not in one with
                                        // "CN=MX10,".
                                        var server = result.Properties["Name"][0].ToString().ToLower() + ",";
                                        foreach (var databaseDn in databasesLocal)
                                        {
                                            // A database is matched when its DN or any of the
                                            // three server fields contains the name; an empty
                                            // field also counts as a match.
                                            if (databaseDn.ToLower().Contains(server) || string.IsNullOrEmpty(exchangeDatabases[databaseDn].LegacyExchangeDn) || exchangeDatabases[databaseDn].LegacyExchangeDn.ToLower().Contains(server)
                                                || string.IsNullOrEmpty(exchangeDatabases[databaseDn].MsExchMasterServerOrAvailabilityGroup) || exchangeDatabases[databaseDn].MsExchMasterServerOrAvailabilityGroup.ToLower().Contains(server)
                                                || string.IsNullOrEmpty(exchangeDatabases[databaseDn].MsExchOwningServer) || exchangeDatabases[databaseDn].MsExchOwningServer.ToLower().Contains(server))
                                            {
                                                // Only the first matching server is recorded; later
                                                // matches leave a filled name untouched.
                                                if (exchangeDatabases[databaseDn].EmailServerName == null
                                                    || (exchangeDatabases[databaseDn].EmailServerName != null && exchangeDatabases[databaseDn].EmailServerName.Length == 0))
                                                {
                                                    var exchangeDatabaseNew = exchangeDatabases[databaseDn];
                                                    exchangeDatabaseNew.EmailServerName = result.Properties["Name"][0].ToString();
                                                    exchangeDatabaseNew.EmailServerAdPath = result.Properties["adspath"][0].ToString();
                                                    // The modified value is written back, so the change
                                                    // holds whether ExchangeDatabase is a class or a
                                                    // struct.
                                                    exchangeDatabases[databaseDn] = exchangeDatabaseNew;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Databases come back in dictionary order, with server names filled only where a match
            // was found.
            return exchangeDatabases.Values.ToList();
        }

        /// <summary>
        /// Prüft, ob die Mail Datenbank existiert
        /// </summary>
        /// <param name="inputldapserverroot">LDAP server root</param>
        /// <param name="networkCredential">Net Creds</param>
        /// <returns>true oder false</returns>
        /// <exception cref="ArgumentException">Wenn inputldapserverroot falsch angegeben wird, kann man die Mail Datenbanken nicht prüfen</exception>
        internal static bool ExchangeDatabaseExists(string inputldapserverroot = null, NetworkCredential networkCredential = null)
        {
            // Answers whether at least one mail database exists under the forest root domain,
            // using the same RootDSE and DN test as GetExchangeDatabases.
            var domain = networkCredential.GetDomainName();
            var ldapserverroot = inputldapserverroot;
            string rootdsepath;
            if (string.IsNullOrEmpty(ldapserverroot))
            {
                rootdsepath = "LDAP://RootDSE";
            }
            else
            {
                rootdsepath = "LDAP://" + ldapserverroot + "/RootDSE";
            }

            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            using (var rootdse = new DirectoryEntry(rootdsepath, user, password))
            {
                // Here a missing configuration naming context is an error, unlike
                // GetExchangeDatabases, which returns an empty list.
                if (rootdse.Properties["configurationNamingContext"] == null || rootdse.Properties["configurationNamingContext"].Count <= 0)
                {
                    throw new ArgumentException("Wrong parameter 'LdapServerRoot' for RootDSE", nameof(inputldapserverroot));
                }

                using (var searchroot = new DirectoryEntry((ldapserverroot != null ? "LDAP://" + ldapserverroot + "/" : "LDAP://") + rootdse.Properties["configurationNamingContext"][0], user, password))
                using (var searcher = new DirectorySearcher(searchroot))
                {
                    // Only the DN is loaded, since nothing but the containment test is needed.
                    searcher.Filter = "(objectClass=msExchMDB)";
                    searcher.PropertiesToLoad.Add("distinguishedName");
                    searcher.PageSize = 1000;
                    searcher.ReferralChasing = ReferralChasingOption.All;
                    searcher.SearchScope = SearchScope.Subtree;
                    using (var domainex = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domain, user, password)))
                    {
                        var objDomain = domainex.Forest.RootDomain;
                        var domaindistinguishednameresult = ProviderUtils.GetAdDistinguishedName(objDomain.Name);
                        // Any stops at the first database whose DN contains the root domain's DN,
                        // ignoring case.
                        if (searcher.FindAll().Cast<SearchResult>().Any(result => result.Properties["distinguishedName"][0].ToString().ToLower().Contains(domaindistinguishednameresult.ToLower())))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Prüft ob AD-Benutzermailbox in der Mail Datenbank ist
        /// </summary>
        /// <param name="mailboxDn">Mailbox Distinguished names</param>
        /// <param name="userkeys">Identifiers des Benutzers</param>
        /// <param name="networkCredential">Net Creds</param>
        internal static bool IsAdUsersMailBoxInMailBoxDatabase(string mailboxDn, SingleKeyAttribute userkeys = null, NetworkCredential networkCredential = null)
        {
            // Checks whether a user's mailbox lives in the mail database given by DN.
            var domain = networkCredential.GetDomainName();
            // Without keys, the process's own Windows identity is used, searched by logon name.
            if (userkeys == null)
            {
                var windowsIdentity = WindowsIdentity.GetCurrent();
                if (windowsIdentity != null)
                {
                    userkeys = new SingleKeyAttribute();
                    userkeys.Logonname = windowsIdentity.Name;
                }

                if (userkeys != null && userkeys.Logonname.Contains(@"\"))
                {
                    // The domain prefix is stripped. Example: "DOM\alice" becomes "alice", which
                    // matches sAMAccountName.
                    userkeys.Logonname = userkeys.Logonname.Substring(userkeys.Logonname.LastIndexOf(@"\", StringComparison.Ordinal) + 1);
                }
            }

            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            using (var domainobject = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domain, user, password)))
            {
                // The search runs from the forest root domain, with subtree scope and referrals,
                // so users in child domains can be found.
                var root = domainobject.Forest.RootDomain;
                var searchFilter = "";
                if (userkeys != null)
                {
                    if (!userkeys.Guid.Equals(Guid.Empty))
                    {
                        // Each filter requires the user key, a homeMDB equal to the escaped
                        // database DN, and a cn not starting with HealthMailbox. Precedence is
                        // GUID, then SID, then logon name.
                        searchFilter = "(&(objectCategory=person)(objectClass=user)(objectGUID=" + ProviderUtils.GetStringWithSlashFromBytes(userkeys.Guid.ToByteArray()) + ")(homeMDB=" + EscapeLdapFilterValue(mailboxDn) + ")(!(cn=HealthMailbox*)))";
                    }
                    else if (userkeys.Sid != null)
                    {
                        searchFilter = "(&(objectCategory=person)(objectClass=user)(objectSid=" + userkeys.Sid + ")(homeMDB=" + EscapeLdapFilterValue(mailboxDn) + ")(!(cn=HealthMailbox*)))";
                    }
                    else if (!string.IsNullOrEmpty(userkeys.Logonname))
                    {
                        searchFilter = "(&(objectCategory=person)(objectClass=user)(sAMAccountName=" + EscapeLdapFilterValue(userkeys.Logonname) + ")(homeMDB=" + EscapeLdapFilterValue(mailboxDn) + ")(!(cn=HealthMailbox*)))";
                    }
                }

                using (var entry = new DirectoryEntry("LDAP://" + root.Name, user, password))
                using (var searcher = new DirectorySearcher(entry))
                {
                    searcher.Filter = searchFilter;
                    searcher.SearchScope = SearchScope.Subtree;
                    searcher.ReferralChasing = ReferralChasingOption.All;
                    if (searcher.FindOne() != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Prüft ob E-Mail-Adresse in der Mail Datenbank ist
        /// </summary>
        /// <param name="mailboxDn">Mailbox Distinguished names</param>
        /// <param name="emailaddress">E-Mail-Adresse nicht im Format DOMÄNE\Benutzername verwenden</param>
        /// <param name="networkCredential">Net Creds</param>
        internal static bool IsEMailAddressInMailBoxDatabase(string mailboxDn, string emailaddress, NetworkCredential networkCredential = null)
        {
            // Checks whether any user whose mailbox lives in the given database owns the address,
            // either as an smtp proxy address or as mail.
            var domain = networkCredential.GetDomainName();
            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            using (var domainobject = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domain, user, password)))
            {
                var root = domainobject.Forest.RootDomain;
                // Both the address and the database DN are escaped, so characters such as * in an
                // address are matched literally.
                var searchFilter = "(&(objectCategory=person)(objectClass=user)(|(proxyAddresses=smtp:"
                                   + EscapeLdapFilterValue(emailaddress) + ")(mail=" + EscapeLdapFilterValue(emailaddress) + "))"
                                   + "(homeMDB=" + EscapeLdapFilterValue(mailboxDn) + ")(!(cn=HealthMailbox*)))";
                using (var entry = new DirectoryEntry("LDAP://" + root.Name, user, password))
                using (var searcher = new DirectorySearcher(entry))
                {
                    searcher.Filter = searchFilter;
                    searcher.SearchScope = SearchScope.Subtree;
                    searcher.ReferralChasing = ReferralChasingOption.All;
                    if (searcher.FindOne() != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Holt Passwort Informationen für den aktuellen Benutzer
        /// </summary>
        /// <param name="networkCredential">Net Creds</param>
        internal static AdPasswordPolicy GetAdPasswordPolicy(NetworkCredential networkCredential = null)
        {
            // Reads the password rules stored on the domain object, so the result applies
            // domain-wide, not to one user.
            var domain = networkCredential.GetDomainName();
            var providerAdPasswordPolic = new AdPasswordPolicy();
            var ldapserver = "LDAP://" + domain;
            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            using (var entry = new DirectoryEntry(ldapserver, user, password))
            {
                // maxPwdAge and minPwdAge are large-integer attributes and are converted through
                // ProviderUtils rather than cast.
                providerAdPasswordPolic.MaxPwdAge = ProviderUtils.ConvertLargeIntegerToInt64(entry.Properties["maxPwdAge"].Value);
                providerAdPasswordPolic.MinPwdAge = ProviderUtils.ConvertLargeIntegerToInt64(entry.Properties["minPwdAge"].Value);
                // These attributes are read as plain integers; a missing value would make the cast
                // throw.
                providerAdPasswordPolic.MinPwdLength = (int)entry.Properties["minPwdLength"].Value;
                providerAdPasswordPolic.PwdHistoryLength = (int)entry.Properties["pwdHistoryLength"].Value;
                providerAdPasswordPolic.PwdProperties = (int)entry.Properties["pwdProperties"].Value;
                // Each flag below tests one bit of pwdProperties. Example: pwdProperties 17 sets
                // bits 1 and 16, so IsDomainPasswordComplex and IsDomainPasswordStoreCleartext are
                // true and the other four are false.
                providerAdPasswordPolic.IsDomainPasswordComplex = (AdPasswordPolicy.AttributeNames.DomainPasswordComplex & providerAdPasswordPolic.PwdProperties) == AdPasswordPolicy.AttributeNames.DomainPasswordComplex;
                providerAdPasswordPolic.IsDomainPasswordStoreCleartext = (AdPasswordPolicy.AttributeNames.DomainPasswordStoreCleartext & providerAdPasswordPolic.PwdProperties) == AdPasswordPolicy.AttributeNames.DomainPasswordStoreCleartext;
                providerAdPasswordPolic.IsDomainLockoutAdmins = (AdPasswordPolicy.AttributeNames.DomainLockoutAdmins & providerAdPasswordPolic.PwdProperties) == AdPasswordPolicy.AttributeNames.DomainLockoutAdmins;
                providerAdPasswordPolic.IsDomainPasswordNoAnonChange = (AdPasswordPolicy.AttributeNames.DomainPasswordNoAnonChange & providerAdPasswordPolic.PwdProperties) == AdPasswordPolicy.AttributeNames.DomainPasswordNoAnonChange;
                providerAdPasswordPolic.IsDomainPasswordNoClearChange = (AdPasswordPolicy.AttributeNames.DomainPasswordNoClearChange & providerAdPasswordPolic.PwdProperties) == AdPasswordPolicy.AttributeNames.DomainPasswordNoClearChange;
                providerAdPasswordPolic.IsDomainRefusePasswordChange = (AdPasswordPolicy.AttributeNames.DomainRefusePasswordChange & providerAdPasswordPolic.PwdProperties) == AdPasswordPolicy.AttributeNames.DomainRefusePasswordChange;
            }

            return providerAdPasswordPolic;
        }

        /// <summary>
        /// Bestimmt, ob in der aktuellen Domäne Remote-Desktop-Server existieren.
        /// </summary>
        /// <param name="networkCredential">Net Creds</param>
        internal static bool IsWtsInForest(NetworkCredential networkCredential = null)
        {
            // Searches only the credential's domain, despite the method's name, and returns true
            // at the first reachable server that reports a matching terminal-service setting.
            var domain = networkCredential.GetDomainName();
            var ldapserver = "LDAP://" + domain;
            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            using (var entry = new DirectoryEntry(ldapserver, user, password))
            using (var searcher = new DirectorySearcher(entry))
            {
                // Candidates are computer objects whose operatingSystem starts with "Windows" and
                // contains "Server".
                searcher.Filter = "(&(objectCategory=Computer)(objectClass=Computer)(operatingSystem=Windows*)(operatingSystem=*Server*))";
                searcher.SearchScope = SearchScope.Subtree;
                searcher.ReferralChasing = ReferralChasingOption.All;
                foreach (SearchResult result in searcher.FindAll())
                {
                    var serverName = result.Properties["Name"][0].ToString();
                    if (!string.IsNullOrEmpty(serverName))
                    {
                        PingReply pingReply;
                        using (var ping = new Ping())
                        {
                            try
                            {
                                // Servers are probed one after another, so each unreachable host
                                // adds a ping timeout; a ping error simply moves on to the next
                                // server.
                                pingReply = ping.Send(serverName);
                            }
                            catch (PingException)
                            {
                                continue;
                            }
                        }

                        if (pingReply != null)
                        {
                            if (pingReply.Status == IPStatus.Success)
                            {
                                // The WMI scope uses packet privacy and impersonation, so the
                                // caller's own identity, not the NetworkCredential, is used on the
                                // remote host.
                                var scope = new ManagementScope(@"\\" + serverName + @"\ROOT\cimv2\TerminalServices", new ConnectionOptions { EnablePrivileges = true, Authentication = AuthenticationLevel.PacketPrivacy, Impersonation = ImpersonationLevel.Impersonate });
                                try
                                {
                                    // Connection failures of any of these kinds skip the server;
                                    // only ArgumentException and COMException can show a message
                                    // box, when AdExceptions is set.
                                    scope.Connect();
                                }
                                catch (ManagementException)
                                {
                                    continue;
                                }
                                catch (ArgumentException exception)
                                {
                                    if (Environment.GetEnvironmentVariable("AdExceptions") != null)
                                    {
                                        MessageBox.Show(exception.ToString());
                                    }

                                    continue;
                                }
                                catch (COMException exception)
                                {
                                    if (Environment.GetEnvironmentVariable("AdExceptions") != null)
                                    {
                                        MessageBox.Show(exception.ToString());
                                    }

                                    continue;
                                }
                                catch (UnauthorizedAccessException)
                                {
                                    continue;
                                }

                                // The query asks the remote TerminalServices namespace for
                                // settings with TerminalServerMode 1.
                                var query = new ObjectQuery("SELECT * FROM Win32_TerminalServiceSetting " + " WHERE TerminalServerMode=1");

                                using (var searcherWsManagement = new ManagementObjectSearcher(scope, query))
                                {
                                    // A single matching setting on any server ends the search with
                                    // true.
                                    if (searcherWsManagement.Get().Count > 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Holt Liste aller Domain-Informationen der aktuellen Gesamtstruktur
        /// </summary>
        /// <param name="networkCredential">Net Creds</param>
        /// <returns>List mit DomainProperties</returns>
        internal static ResponseObjects<DomainProperties> GetForestDomainList(NetworkCredential networkCredential = null)
        {
            // Builds DomainProperties for every domain in the forest, each read through its own
            // LDAP binding.
            var domain = networkCredential.GetDomainName();
            var domainsResult = new ResponseObjects<DomainProperties>();
            // A named domain locates the forest with the credential; without one, the current
            // machine's forest is used.
            if (!string.IsNullOrEmpty(domain))
            {
                var user = networkCredential.GetUserName();
                var password = networkCredential.GetPassword();
                using (var domainobject = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domain, user, password)))
                {
                    foreach (var subDomain in domainobject.Forest.Domains.Cast<Domain>())
                    {
                        // The forest root has no parent, so ParentName stays null for it.
                        var props = new DomainProperties { Name = subDomain.Name, ParentName = subDomain.Parent?.Name, RootDomain = subDomain.Forest.RootDomain.Name };
                        // The GUID, DN and SID come from the domain's root object, not from the
                        // Domain class.
                        using (var entry = new DirectoryEntry("LDAP://" + subDomain.Name, user, password))
                        {
                            props.Guid = entry.Guid;
                            props.DistinguishedName = (string)entry.Properties["distinguishedName"][0];
                            props.Sid = new SecurityIdentifier((byte[])entry.Properties["objectSid"][0], 0);
                        }

                        domainsResult.Objects.Add(props);
                    }
                }
            }
            else
            {
                using (var forest = Forest.GetCurrentForest())
                {
                    foreach (Domain subDomain in forest.Domains)
                    {
                        var props = new DomainProperties { Name = subDomain.Name, ParentName = subDomain.Parent?.Name, RootDomain = subDomain.Forest.RootDomain.Name };
                        var user = networkCredential.GetUserName();
                        var password = networkCredential.GetPassword();
                        using (var entry = new DirectoryEntry("LDAP://" + subDomain.Name, user, password))
                        {
                            props.Guid = entry.Guid;
                            props.DistinguishedName = (string)entry.Properties["distinguishedName"][0];
                            props.Sid = new SecurityIdentifier((byte[])entry.Properties["objectSid"][0], 0);
                        }

                        domainsResult.Objects.Add(props);
                    }
                }
            }

            // The whole list is returned at once, so callers must not expect further pages.
            domainsResult.MoreAvailable = false;
            return domainsResult;
        }

        /// <summary>
        /// Default group attributes. "member" must stay in the list, because GetAdGroup only
        /// expands members when it was loaded. A fresh sequence is produced on every call.
        /// </summary>
        private static IEnumerable<string> GetAdGroupProperties()
        {
            yield return "description";
            yield return "groupType";
            yield return "distinguishedName";
            yield return "name";
            yield return "objectSid";
            yield return "objectGUID";
            yield return "primaryGroupToken";
            yield return "member";
        }

        /// <summary>
        /// Convenience overload; a null credential is passed on to the main GetAdGroup.
        /// </summary>
        internal static AdGroup GetAdGroup(Guid objectGuid, List<string> attributesToLoad, ObjectsMember withMember)
        {
            return GetAdGroup(objectGuid, attributesToLoad, withMember, null);
        }

        internal static AdGroup GetAdGroup(
            Guid objectGuid,
            List<string> attributesToLoad,
            ObjectsMember withMember,
            NetworkCredential networkCredential)
        {
            // The GUID becomes a "<GUID=...>" path suffix, which binds to the object wherever it
            // sits.
            var objectGuidAsDistinguishedName = $"<GUID={objectGuid}>";
            return GetAdGroup(objectGuidAsDistinguishedName, null, attributesToLoad, withMember, networkCredential);
        }

        internal static AdGroup GetAdGroup(SecurityIdentifier sid, List<string> attributesToLoad = null, ObjectsMember withMember = ObjectsMember.Direct)
        {
            return GetAdGroup(sid, attributesToLoad, withMember, null);
        }

        internal static AdGroup GetAdGroup(SecurityIdentifier sid, List<string> attributesToLoad, ObjectsMember withMember, NetworkCredential networkCredential)
        {
            var sidAsDistinguishedName = $"<SID={sid}>";
            return GetAdGroup(sidAsDistinguishedName, null, attributesToLoad, withMember, networkCredential);
        }

        internal static AdGroup GetAdGroup(string distinguishedName, List<string> attributesToLoad, ObjectsMember withMember, NetworkCredential networkCredential)
        {
            return GetAdGroup(distinguishedName, null, attributesToLoad, withMember, networkCredential);
        }

        /// <summary>
        /// Binds to the given object under the credential's domain and reads it with a base search;
        /// a null filter leaves the searcher's default in place.
        /// </summary>
        internal static AdGroup GetAdGroup(string distinguishedName, string filter, List<string> attributesToLoad, ObjectsMember withMember, NetworkCredential networkCredential)
        {
            var adGroup = new AdGroup();
            var ldapserver = "LDAP://" + networkCredential.GetDomainName() + "/" + distinguishedName;
            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();

            using (var entry = new DirectoryEntry(ldapserver, user, password))
            using (var searcher = new DirectorySearcher(entry))
            {
                // A caller list replaces the defaults, so members are expanded only if that list
                // includes "member".
                if (attributesToLoad != null && attributesToLoad.Count > 0)
                {
                    foreach (var i in attributesToLoad)
                    {
                        searcher.PropertiesToLoad.Add(i);
                    }

                    // The DN is read below whatever the caller asked for.
                    searcher.PropertiesToLoad.Add("distinguishedName");
                }
                else
                {
                    foreach (var i in GetAdGroupProperties())
                    {
                        searcher.PropertiesToLoad.Add(i);
                    }
                }

                searcher.Filter = filter;
                var objAdGroup = searcher.FindOne();
                // A group that is not found yields an empty AdGroup, never null; callers comparing
                // its GUID or SID see empty values.
                if (objAdGroup == null)
                {
                    return adGroup;
                }

                adGroup = new AdGroup(objAdGroup);
                var objAdGroupDistinguishedName = objAdGroup.Properties["distinguishedName"][0].ToString();
                if (!searcher.PropertiesToLoad.Contains("member"))
                {
                    return adGroup;
                }

                switch (withMember)
                {
                    // Nested fills users and groups through transitive searches in
                    // GetGroupsMember.
                    case ObjectsMember.Nested:
                        adGroup = GetGroupsMember(objAdGroupDistinguishedName, adGroup, networkCredential);
                        break;
                    // Direct first resolves the member DNs as users; if fewer users than DNs come
                    // back, the same filter is queried again for groups. Example: 5 members of
                    // which 3 are users trigger the group query, while 5 users do not.
                    case ObjectsMember.Direct:
                        var memberCount = objAdGroup.Properties["member"].Count;
                        var adFilter = new AdFilter();
                        if (memberCount > 0)
                        {
                            foreach (string s in objAdGroup.Properties["member"])
                            {
                                adFilter.SpecialParametersFromAdFilter.DistinguishedNames.Add(s);
                            }

                            if (adFilter.SpecialParametersFromAdFilter.DistinguishedNames.Count > 0)
                            {
                                var adUsersOrGroups = new GetAdUsersOrGroups(UserOrGroup.User);
                                var adUsersOrGroupsObjects = adUsersOrGroups.GetAdUsersOrGroupsObjects(adFilter, null, null, networkCredential);
                                adGroup.SetMemberUsers(adUsersOrGroupsObjects.AdUsersProperties.Objects);
                            }
                        }

                        if (adGroup.GetMemberUsers().Count < memberCount)
                        {
                            var adUsersOrGroups = new GetAdUsersOrGroups(UserOrGroup.Group);
                            var adUsersOrGroupsObjects = adUsersOrGroups.GetAdUsersOrGroupsObjects(adFilter, null, null, networkCredential);
                            adGroup.SetMemberGroups(adUsersOrGroupsObjects.AdGroupsProperties.Objects);
                        }

                        // Users whose primary group is this one are not in member, so they are
                        // found by primaryGroupID equal to the group's token and added.
                        adFilter = new AdFilter { LdapFilterExpression = new LdapFilterExpression(AdUser.Attributes.PrimaryGroupID, adGroup.PrimaryGroupToken.ToString()) };
                        var adUsersOrGroupsUsers = new GetAdUsersOrGroups(UserOrGroup.User);
                        var adUsersOrGroupsObjectsUsers = adUsersOrGroupsUsers.GetAdUsersOrGroupsObjects(adFilter, null, null, networkCredential);
                        adGroup.MemberUsersAddRange(adUsersOrGroupsObjectsUsers.AdUsersProperties.Objects);
                        // Deduplicates the users, since the primary-group query can return users
                        // already found through member.
                        adGroup.MemberUsersDistinct();
                        break;
                }
            }

            return adGroup;
        }

        /// <summary>
        /// Answers whether the first group is inside the second at any depth, both given by SID.
        /// </summary>
        internal static bool IsAdGroupMemberOfAdGroup(SingleKeyAttribute groupkeys, SingleKeyAttribute memberofgroupkeys, NetworkCredential networkCredential = null)
        {
            var isMember = false;
            var ldapserver = "LDAP://" + networkCredential.GetDomainName();
            // Both groups must carry a SID; either one missing throws instead of returning false.
            if (groupkeys.Sid != null)
            {
                ldapserver = ldapserver + "/<SID=" + groupkeys.Sid + ">";
            }
            else
            {
                throw new ArgumentException($"Parameter '{nameof(SingleKeyAttribute.Sid)}' cannot be null or empty string", nameof(groupkeys));
            }

            var searchFilter = "";
            if (memberofgroupkeys.Sid != null)
            {
                searchFilter = searchFilter + "(memberOf:1.2.840.113556.1.4.1941:=<SID=" + memberofgroupkeys.Sid + ">)";
            }
            else
            {
                throw new ArgumentException($"Parameter '{nameof(SingleKeyAttribute.Sid)}' cannot be null or empty string", nameof(memberofgroupkeys));
            }

            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            using (var aduserOrGroupEntry = new DirectoryEntry(ldapserver, user, password))
            using (var directorySearcher = new DirectorySearcher(aduserOrGroupEntry))
            {
                directorySearcher.ReferralChasing = ReferralChasingOption.All;
                directorySearcher.SearchScope = SearchScope.Subtree;
                directorySearcher.Filter = searchFilter;
                directorySearcher.PropertiesToLoad.Add("objectSid");

                // The search runs from the first group's own object, so a hit means that group
                // matches the transitive memberOf filter.
                if (directorySearcher.FindOne() != null)
                {
                    isMember = true;
                }
            }

            return isMember;
        }

        /// <summary>
        /// Fills the passed group with every user and group nested in it at any depth and returns
        /// that same object.
        /// </summary>
        private static AdGroup GetGroupsMember(string distinguishedname, AdGroup inputprops, NetworkCredential networkCredential = null)
        {
            var domain = networkCredential.GetDomainName();
            var adGroup = inputprops;
            var ldapserver = "LDAP://" + domain;
            if (string.IsNullOrEmpty(domain))
            {
                ldapserver = "LDAP://" + Domain.GetCurrentDomain().Name;
            }

            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            using (var aduserOrGroupEntry = new DirectoryEntry(ldapserver, user, password))
            {
                using (var directorySearcher = new DirectorySearcher(aduserOrGroupEntry))
                {
                    // First search for users with memberof:1.2.840.113556.1.4.1941:=distinguishedname or primaryGroupID with prim is attribute of the current group, we can use "PrimaryGroupToken" of inputprops
                    var searchFilter = "(&(objectCategory=person)(objectClass=user)(|(memberof:1.2.840.113556.1.4.1941:=" +
                                       EscapeLdapFilterValue(distinguishedname) + ")(primaryGroupID=" + adGroup.PrimaryGroupToken + ")))";
                    // The primaryGroupID branch of the filter adds users whose primary group is
                    // this one, which the transitive memberof match does not find.
                    directorySearcher.SearchScope = SearchScope.Subtree;
                    directorySearcher.ReferralChasing = ReferralChasingOption.All;
                    directorySearcher.Filter = searchFilter;
                    // Mirrors AdUserProperties without memberOf; the two lists should change
                    // together so member users load like other users.
                    var searchProperties = new List<string>
                                               {
                                                   "description",
                                                   "displayName",
                                                   "mail",
                                                   "givenName",
                                                   "objectGUID",
                                                   "pwdLastSet",
                                                   "primaryGroupID",
                                                   "proxyAddresses",
                                                   "scriptPath",
                                                   "objectSid",
                                                   "sAMAccountName",
                                                   "sn",
                                                   "userAccountControl",
                                                   "telephoneNumber",
                                                   "mDBUseDefaults",
                                                   "mDBStorageQuota",
                                                   "mDBOverQuotaLimit",
                                                   "mDBOverHardQuotaLimit",
                                                   "homeMDB",
                                                   "msExchHomeServerName"
                                               };
                    foreach (var i in searchProperties)
                    {
                        directorySearcher.PropertiesToLoad.Add(i);
                    }

                    var adUsers = directorySearcher.FindAll();
                    // The member lists are replaced, not appended to, so values from an earlier
                    // call do not linger.
                    adGroup.SetMemberUsers(new List<AdUser>());
                    foreach (SearchResult userResult in adUsers)
                    {
                        var member = new AdUser(userResult);
                        adGroup.MemberUsersAdd(member);
                    }
                }

                using (var directorySearcher = new DirectorySearcher(aduserOrGroupEntry))
                {
                    // Now search for all group directly or indirectly in group having memberof:1.2.840.113556.1.4.1941:=<MyGroup>
                    var searchFilter = "(&(objectClass=Group)(" +
                                       "memberof:1.2.840.113556.1.4.1941:=" + EscapeLdapFilterValue(distinguishedname) + "))";
                    directorySearcher.SearchScope = SearchScope.Subtree;
                    directorySearcher.ReferralChasing = ReferralChasingOption.All;
                    directorySearcher.Filter = searchFilter;
                    // "isDeleted" is loaded for nested groups in addition to the usual group
                    // attributes.
                    var searchProperties = new List<string>
                                               {
                                                   "description",
                                                   "groupType",
                                                   "distinguishedName",
                                                   "name",
                                                   "objectSid",
                                                   "objectGUID",
                                                   "primaryGroupToken",
                                                   "isDeleted"
                                               };
                    foreach (var i in searchProperties)
                    {
                        directorySearcher.PropertiesToLoad.Add(i);
                    }

                    var adGroups = directorySearcher.FindAll();
                    // Replaced like the user list, then filled with every group found.
                    adGroup.SetMemberGroups(new List<AdGroup>());
                    foreach (SearchResult adGroupResult in adGroups)
                    {
                        var member = new AdGroup(adGroupResult);
                        adGroup.MemberGroupsAdd(member);
                    }
                }
            }

            return adGroup;
        }

        /// <summary>
        /// Maskiert Sonderzeichen eines Wertes für einen LDAP-Filter (RFC 4515)
        /// </summary>
        /// <param name="value">Wert</param>
        /// <returns>Maskierter Wert</returns>
        private static string EscapeLdapFilterValue(string value)
        {
            // Null and empty values are returned unchanged, so the caller's filter then holds an
            // empty value.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Single pass: each special character is replaced by a backslash and its two hex
            // digits, so escapes written earlier are not escaped again. Example: "a*(b)" becomes
            // "a\2a\28b\29".
            var escaped = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\':
                        escaped.Append(@"\5c");
                        break;
                    case '*':
                        escaped.Append(@"\2a");
                        break;
                    case '(':
                        escaped.Append(@"\28");
                        break;
                    case ')':
                        escaped.Append(@"\29");
                        break;
                    case '\0':
                        escaped.Append(@"\00");
                        break;
                    // All other characters, including non-ASCII ones, are copied unchanged.
                    default:
                        escaped.Append(c);
                        break;
                }
            }

            return escaped.ToString();
        }
    }
}
