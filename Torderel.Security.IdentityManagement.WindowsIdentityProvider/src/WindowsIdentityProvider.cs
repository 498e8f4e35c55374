/*
 * Provides one shared object that reads and changes directory users and groups, mailboxes, domains
 * and containers, and local machine accounts and password policy. Callers get the object only
 * through GetInstance, because the constructor is private. Single-user lookups and searches across
 * several containers are built here with DirectoryEntry and DirectorySearcher: LDAP paths come
 * from the credential's domain, and filter values are escaped. Most other directory, group and
 * mailbox work is checked here and then passed to ActiveDirectoryObjects or GetAdUsersOrGroups.
 * Local accounts go through GetLocalUserObjects, GetLocalGroupObjects and LocalMethods, and the
 * local password policy is read through WMI.
 */
namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider
{
    using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory;
    using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;
    using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;
    using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter;
    using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Local;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.DirectoryServices;
    using System.DirectoryServices.ActiveDirectory;
    using System.Linq;
    using System.Management;
    using System.Net;
    using System.Security.Principal;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// One object implements all four provider interfaces, so a caller holding any of them reaches
    /// the same instance. The class has no instance fields, only the static instance and its lock.
    /// Each call gets its credentials and keys as parameters, so calls do not depend on one another
    /// and need no particular order.
    /// </summary>
    public class WindowsIdentityProvider : IWindowsIdentityProvider, IAdIdentityProvider, IExchangeIdentityProvider, ILocalIdentityProvider
    {
        /// <summary>
        /// Gets the instance of an implementation of the <see cref="IWindowsIdentityProvider"/> interface.
        /// </summary>
        public static IWindowsIdentityProvider GetInstance()
        {
            // The first check has no lock, so callers do not take the lock once the instance
            // exists. The field is volatile, so a thread reading it here sees either null or a
            // fully constructed provider, never a half-built one.
            if (instance == null)
            {
                // Only threads that found no instance get here. They take turns on the private
                // LockObject, so at most one of them runs the creation code at a time.
                lock (LockObject)
                {
                    // The check is repeated inside the lock. A thread that waited while another
                    // thread created the instance now finds it set and does not build a second
                    // provider.
                    if (instance == null)
                    {
                        instance = new WindowsIdentityProvider();
                    }
                }
            }

            // Every caller, on every thread, gets this same instance for the life of the process,
            // because the field is never reset.
            return instance;
        }

        #region Active Directory

        /// <summary>
        /// Gets the current Active Directory user. The account used to retrieve the user is the account the calling process is running under.
        /// </summary>
        /// <returns>
        /// A <see cref="DataContracts.AdUser"/> object containing the specified properties
        /// </returns>
        public AdUser GetActualAdUser()
        {
            // The SID comes from the Windows identity of the calling process, and no credential is
            // passed. The domain, user name and password therefore come from whatever the
            // credential extension methods return for a null credential. All attributes are
            // loaded, including the memberOf groups.
            return this.GetAdUser(WindowsIdentity.GetCurrent().User, AdUser.Attributes.All, null);
        }

        /// <summary>
        /// Gets an Active Directory user asserting the specified SID. The account used to retrieve the user is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="sid">The SID of the Active Directory user to retrieve.</param>
        /// <param name="attributesToLoad">Configuration switch which can be used to control which attributes will be queried from AD server</param>
        /// <param name="networkCredential">The credentials to use while looking up the account in Active Directory.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdUser"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="sid"/> parameter is null.
        /// </exception>
        /// <see cref="AdUser.Attributes"/>
        public AdUser GetAdUser(SecurityIdentifier sid, AdUser.Attributes attributesToLoad = AdUser.Attributes.All, NetworkCredential networkCredential = null)
        {
            // The check happens before any directory access, so a null SID never reaches the path
            // built below.
            if (sid == null)
            {
                throw new ArgumentNullException("sid");
            }

            // GetDomainName is an extension method on NetworkCredential. It can therefore be
            // called even when networkCredential is null, which is the default for this parameter.
            // The domain it returns becomes the server part of the LDAP path.
            var domainName = networkCredential.GetDomainName();
            // The path binds straight to the object through the <SID=...> form, using the SID's
            // standard string form. The object is found by its key in the path and not by a search
            // condition.
            var path = "LDAP://" + domainName + "/<SID=" + sid + ">";
            // A null filter leaves the searcher's default filter in place. The search is then
            // narrowed only by the bound path and not by object class, so the SID alone picks the
            // result.
            string filter = null;

            // The private overload does the bind, search and mapping, the same as for the GUID and
            // logon-name lookups. It returns null when nothing is found.
            return this.GetAdUser(path, filter, attributesToLoad, networkCredential);
        }

        /// <summary>
        /// Gets an Active Directory user asserting the specified GUID. The account used to retrieve the user is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="guid">The GUID of the Active Directory user to retrieve.</param>
        /// <param name="attributesToLoad">Configuration switch which can be used to control which attributes will be queried from AD server</param>
        /// <param name="networkCredential">The credentials to use while looking up the account in Active Directory.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdUser"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown when the <paramref name="guid"/> parameter is empty.
        /// </exception>
        /// <see cref="AdUser.Attributes"/>
        public AdUser GetAdUser(Guid guid, AdUser.Attributes attributesToLoad = AdUser.Attributes.All, NetworkCredential networkCredential = null)
        {
            // Guid.Empty is rejected before any directory access, the same way the SID overload
            // rejects null.
            if (guid == Guid.Empty)
            {
                throw new ArgumentException("Parameter 'guid' cannot be  empty", "guid");
            }

            var domainName = networkCredential.GetDomainName();
            // Binds by <GUID=...>. Guid.ToString() gives the hyphenated 32-digit form, which is
            // put into the path as it is.
            var path = "LDAP://" + domainName + "/<GUID=" + guid + ">";
            string filter = null;

            return this.GetAdUser(path, filter, attributesToLoad, networkCredential);
        }

        /// <summary>
        /// Gets an Active Directory user asserting the specified logon name. The account used to retrieve the user is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="logonname">The logon name of the Active Directory user to retrieve.</param>
        /// <param name="attributesToLoad">Configuration switch which can be used to control which attributes will be queried from AD server</param>
        /// <param name="networkCredential">The credentials to use while looking up the account in Active Directory.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdUser"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown when the <paramref name="logonname"/> parameter is null or empty.
        /// </exception>
        /// <see cref="AdUser.Attributes"/>
        public AdUser GetAdUser(string logonname, AdUser.Attributes attributesToLoad = AdUser.Attributes.All, NetworkCredential networkCredential = null)
        {
            // Both null and the empty string are rejected. An empty name would otherwise produce
            // an equality filter with no value.
            if (string.IsNullOrEmpty(logonname))
            {
                throw new ArgumentException("Parameter 'logonname' cannot be  null or empty", "logonname");
            }

            var domainName = networkCredential.GetDomainName();
            // The path binds to the domain root with no further path. The searcher's default
            // Subtree scope therefore searches the whole domain below it.
            var path = "LDAP://" + domainName;
            // The filter keeps only objects that are both person and user, and matches
            // sAMAccountName exactly. The logon name is escaped first, so characters such as * or
            // ( in it are matched as literal text and do not change the filter. For example, the
            // logon name ab* becomes (sAMAccountName=ab\2a) and is not a wildcard search.
            var filter = string.Format("(&(objectCategory=person)(objectClass=user)({0}={1}))", "sAMAccountName", EscapeLdapFilterValue(logonname));

            return this.GetAdUser(path, filter, attributesToLoad, networkCredential);
        }

        /// <summary>
        /// Replaces each of five characters that have special meaning in an LDAP filter value with
        /// a backslash and its two-digit hex code. All other characters, including non-ASCII ones,
        /// are copied unchanged. For example, x(y) becomes x\28y\29. The backslash is escaped too,
        /// so text that already contains escapes is escaped again: \2a becomes \5c2a. Callers check
        /// for null and empty first; a null value would throw in the foreach.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            // A StringBuilder collects the output one character at a time. An escaped character
            // adds three characters to the result, so the output can be longer than the input.
            var builder = new StringBuilder();
            foreach (var character in value)
            {
                switch (character)
                {
                    case '\\':
                        builder.Append(@"\5c");
                        break;
                    case '*':
                        builder.Append(@"\2a");
                        break;
                    case '(':
                        builder.Append(@"\28");
                        break;
                    case ')':
                        builder.Append(@"\29");
                        break;
                    case '\0':
                        builder.Append(@"\00");
                        break;
                    default:
                        builder.Append(character);
                        break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Shared by the three public user lookups. It binds with the credential's user name and
        /// password, asks only for the attributes chosen by the flags, and returns the first match,
        /// or null when there is none. After AdUser.GetAdUser maps the result, the container and
        /// the group list are filled in from the same search result. Both entries are disposed when
        /// the method returns.
        /// </summary>
        private AdUser GetAdUser(string path, string filter, AdUser.Attributes attributesToLoad, NetworkCredential networkCredential)
        {
            var username = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();

            using (var directoryEntry = new DirectoryEntry(path, username, password))
            using (var directorySearch = new DirectorySearcher(directoryEntry, filter))
            {
                // The flags are turned into LDAP attribute names, which limits what the server
                // sends back. Attributes left out appear empty in searchResult.Properties. If the
                // list is empty, DirectorySearcher loads all attributes.
                var propertiesToLoad = attributesToLoad.GetAttributeList();
                directorySearch.PropertiesToLoad.AddRange(propertiesToLoad.ToArray());

                // FindOne returns only the first match. This matters for the logon-name search,
                // where the filter, not the path, chooses the user.
                var searchResult = directorySearch.FindOne();
                // No match is returned as null. The callers here pass that null on unchanged to
                // their own callers.
                if (searchResult == null)
                {
                    return null;
                }

                // The user object is built from the loaded properties first. Container and groups
                // are added to it afterwards.
                var result = AdUser.GetAdUser(searchResult);

                // SetContainer binds to the found entry and then to its parent. It runs for every
                // lookup, whether or not ParentContainer is among the flags, so each lookup makes
                // these extra binds.
                SetContainer(searchResult, result);
                // Group membership is filled in only when MemberOf was requested; SetMemberOf
                // checks the flag itself.
                SetMemberOf(attributesToLoad, networkCredential, searchResult, result);

                return result;
            }
        }

        /// <summary>
        /// Fills Groups only when MemberOf was requested and the user has at least one memberOf
        /// value; in any other case Groups stays as AdUser.GetAdUser left it. Each group carries
        /// only its distinguished name from memberOf. No lookup is made, so the group's other
        /// fields stay empty. The memberOf attribute does not list the user's primary group, so
        /// that group never appears here.
        /// </summary>
        private void SetMemberOf(AdUser.Attributes attributesToLoad, NetworkCredential networkCredential, SearchResult searchResult, AdUser result)
        {
            if (!attributesToLoad.HasFlag(AdUser.Attributes.MemberOf))
            {
                return;
            }

            // The count is also zero when memberOf was not loaded. In both cases the method
            // returns without changing the result.
            if (searchResult.Properties["memberOf"].Count == 0)
            {
                return;
            }
            
            var memberOfGroups = new List<AdGroup>();
            // The foreach casts each memberOf value to string. The values are the groups'
            // distinguished names, e.g. CN=Staff,OU=Groups,DC=example,DC=com.
            foreach (string dn in searchResult.Properties["memberOf"])
            {
                var memberGroup = new AdGroup();
                memberGroup.Distinguishedname = dn;
                memberOfGroups.Add(memberGroup);
            }

            // The list is wrapped read-only, so callers cannot add to or remove from the user's
            // group collection.
            result.Groups = memberOfGroups.AsReadOnly();
        }

        /// <summary>
        /// Sets the user's container to the distinguishedName of the parent entry. For example, the
        /// user CN=Ann,OU=Staff,DC=example,DC=com gets the container OU=Staff,DC=example,DC=com.
        /// The [0] index expects the parent to have at least one distinguishedName value. Both the
        /// entry and its parent are disposed after reading.
        /// </summary>
        private static void SetContainer(SearchResult searchResult, AdUser result)
        {
            using (var searchEntry = searchResult.GetDirectoryEntry())
            using (var parent = searchEntry.Parent)
            {
                result.Container = parent.Properties["distinguishedName"][0].ToString();
            }
        }

        /// <summary>
        /// Gets a list of Active Directory users. The account used to retrieve the users is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="filter">A filter to narrow down the collection of requested users from Ad</param>
        /// <param name="responseObjectsLimit">Used to specify maximum number of objects to be returned. If value is 0 or negative whole collection will be returned</param>
        /// <param name="excludedSids">A collection of SIDs of the Active Directory users to exclude from the query.</param>
        /// <param name="attributesToLoad">Configuration switch which can be used to control which attributes will be queried from AD server</param>
        /// <param name="distinguishedNamesWithSearchScope">A list of directories to search also including specification which directories to search</param>
        /// <param name="networkCredential">The credentials to use while looking up the account in Active Directory.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdUser"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown when the <paramref name="attributesToLoad"/> parameter contains the <see cref="AdUser.Attributes.MemberOf"/> flag.
        /// </exception>
        /// <see cref="AdUser.Attributes"/>
        /// <see cref="LdapFilterExpression"/>
        /// <see cref="SearchScope"/>
        public ResponseObjects<AdUser> GetAdUsers(LdapFilterExpression filter, int responseObjectsLimit, IList<SecurityIdentifier> excludedSids, AdUser.Attributes attributesToLoad, IDictionary<string, SearchScope> distinguishedNamesWithSearchScope, NetworkCredential networkCredential)
        {
            // MemberOf is refused for list searches and is handled only by the single-user lookups
            // through SetMemberOf. The check runs before any directory access, so a refused call
            // costs no bind.
            if (attributesToLoad.HasFlag(AdUser.Attributes.MemberOf))
            {
                throw new ArgumentException(string.Format("Wrong attribute to load '{0}.{1}.{2}' ", "AdUser", "Attributes", "MemberOf"), "attributesToLoad");
            }

            // One response object collects users from all searched containers. The duplicate check
            // and the limit both work on this shared list.
            var adUsersResponse = new ResponseObjects<AdUser>();
            // GetParentPath works out the container from the distinguished name in the search
            // result. So when ParentContainer is requested, DistinguishedName is added to the
            // flags before they are turned into attribute names.
            if (attributesToLoad.HasFlag(AdUser.Attributes.ParentContainer))
            {
                attributesToLoad |= AdUser.Attributes.DistinguishedName;
            }

            // The duplicate check below compares SIDs, so the SID is always loaded.
            attributesToLoad |= AdUser.Attributes.Sid;
            var properties = attributesToLoad.GetAttributeList().ToArray();

            // resultCounter counts down from the limit across all containers. Once enough users
            // have been collected, the outer loop stops before binding the next container. For
            // example, with a limit of 3, if the first container gives 3 users, the counter is 0
            // and the second container is never bound.
            var resultCounter = responseObjectsLimit;
            // With no containers given, the search falls back to the credential's domain root with
            // Subtree scope.
            distinguishedNamesWithSearchScope = SetDistinguishedNamesWithSearchScope(distinguishedNamesWithSearchScope, networkCredential);

            // Each dictionary entry is a container DN and its search scope. The containers are
            // searched in the dictionary's enumeration order, so with a limit the earlier
            // containers fill the result first.
            foreach (var distinguishedNameWithSearchScope in distinguishedNamesWithSearchScope)
            {
                // With a limit of 0 this condition is always false, so every container is
                // searched.
                if (responseObjectsLimit != 0 && resultCounter <= 0)
                {
                    break;
                }

                var distinguishedNameKey = distinguishedNameWithSearchScope.Key;
                var searchScope = distinguishedNameWithSearchScope.Value;
                try
                {
                    // Each container gets its own entry, searcher and results. All are disposed
                    // before the next container, so only one bind is open at a time.
                    using (var directoryEntry = GetDirectoryEntry(distinguishedNameKey, networkCredential))
                    using (var searcher = GetDirectorySearcherForUser(directoryEntry, filter, properties, searchScope))
                    {
                        // GetSearchResult also sets the page size and, when possible, a size limit
                        // of one more than the requested limit.
                        using SearchResultCollection searchResults = GetSearchResult(responseObjectsLimit, excludedSids, searcher);
                        // A search that failed returns null and is skipped. One container that
                        // cannot be reached or is invalid does not end the whole request.
                        if (searchResults == null)
                        {
                            continue;
                        }

                        // A hash set of the excluded SIDs is built for each container, so every
                        // result is checked against it in constant time. Null excludes nothing.
                        var excludedSidsHashSet = new HashSet<SecurityIdentifier>(excludedSids ?? new SecurityIdentifier[0]);
                        foreach (SearchResult searchResult in searchResults)
                        {
                            // This is reached only when another matching user is found after the
                            // list is already full. That extra result is why the size limit is the
                            // requested limit plus one. It sets MoreAvailable and is not added.
                            // For example, with a limit of 2 and three matches, the third sees
                            // Count == 2 and sets the flag. Exclusions are tested after this
                            // check, so an excluded user found here still sets the flag.
                            if (responseObjectsLimit > 0 && adUsersResponse.Objects.Count == responseObjectsLimit)
                            {
                                adUsersResponse.MoreAvailable = true;
                                break;
                            }

                            // The SID is read from the raw search result, so excluded users are
                            // skipped before any AdUser object is built for them.
                            var sid = searchResult.GetSecurityIdentifier();
                            if (excludedSidsHashSet.Contains(sid))
                            {
                                continue;
                            }
                            var adUser = AdUser.GetAdUser(searchResult);
                            // A user already taken from an earlier container is recognised by SID
                            // and not added again. This happens when one searched container lies
                            // inside another searched with Subtree. Each check is a linear scan of
                            // the collected list.
                            if (!adUsersResponse.Objects.Any(adUserFromList => object.Equals(adUserFromList.Sid, adUser.Sid)))
                            {
                                // The container is set only when it was asked for. Without the
                                // flag, Container keeps whatever AdUser.GetAdUser set.
                                if (attributesToLoad.HasFlag(AdUser.Attributes.ParentContainer))
                                {
                                    // ParentPath must be set after AdUser is created, beacuse dependent on distinguishedname in searchResult
                                    adUser.Container = searchResult.GetParentPath();
                                }

                                adUsersResponse.Objects.Add(adUser);
                                // The counter goes down only for users actually added, so
                                // duplicates and excluded users do not use up the limit.
                                resultCounter--;
                            }
                        }
                    }
                }
                catch (ArgumentException ae)
                {
                    // ArgumentException and COMException from binding to or reading one container
                    // are caught here, and the loop goes on with the next container. This also
                    // catches errors raised while the results are enumerated. When the environment
                    // variable AdExceptions is set, the exception text is shown in a message box.
                    if (Environment.GetEnvironmentVariable("AdExceptions") != null)
                        MessageBox.Show(ae.ToString());
                    
                }
                catch (System.Runtime.InteropServices.COMException ce)
                {
                    if (Environment.GetEnvironmentVariable("AdExceptions") != null)
                        MessageBox.Show(ce.ToString());
                }
            }

            // Returns what was collected. If every container failed, the list is empty, and
            // MoreAvailable is never set by this method.
            return adUsersResponse;
        }

        /// <summary>
        /// Runs the search with paging and an optional size limit. It returns null instead of
        /// throwing when FindAll raises an ArgumentException or a COMException, so the caller can
        /// skip that container.
        /// </summary>
        private static SearchResultCollection GetSearchResult(int responseObjectsLimit, IList<SecurityIdentifier> excludedSids, DirectorySearcher searcher)
        {
            // A non-zero PageSize turns on paged retrieval. Result sets larger than the server's
            // limit per query then arrive in pages of 1000 instead of being cut off.
            searcher.PageSize = 1000; // until en other page size is needed

            // The size limit is set only when nothing is excluded. Excluded users would still
            // count against a limit on the server side, which could leave fewer users than
            // requested after filtering. With exclusions, all matches are fetched and the caller's
            // loop enforces the limit.
            if (excludedSids == null || excludedSids.Count == 0)
            {
                if (responseObjectsLimit > 0)
                {
                    // For example, a limit of 10 sets SizeLimit to 11. The eleventh result tells
                    // the caller that more users are available.
                    searcher.SizeLimit = responseObjectsLimit + 1;
                }
            }

            try
            {
                // Errors raised later, while the returned collection is enumerated, are not caught
                // here. The try block around the caller's loop handles them.
                return searcher.FindAll();
            }
            catch (ArgumentException ae)
            {
                // A null return means the search failed. The caller skips this container and does
                // not stop.
                if (Environment.GetEnvironmentVariable("AdExceptions") != null) MessageBox.Show(ae.ToString());
                return null;
            }
            catch (System.Runtime.InteropServices.COMException ce)
            {
                if (Environment.GetEnvironmentVariable("AdExceptions") != null) MessageBox.Show(ce.ToString());
                return null;
            }
        }

        /// <summary>
        /// When the caller gives no containers, adds one entry: the credential's domain DN with
        /// Subtree scope. A null dictionary is replaced by a new one. An empty dictionary from the
        /// caller is filled in place, so the caller sees the added entry afterwards.
        /// </summary>
        private static IDictionary<string, SearchScope> SetDistinguishedNamesWithSearchScope(IDictionary<string, SearchScope> distinguishedNamesWithSearchScope, NetworkCredential networkCredential)
        {
            if (distinguishedNamesWithSearchScope == null)
            {
                distinguishedNamesWithSearchScope = new Dictionary<string, SearchScope>();
            }

            // set default to current domain name with search scope subtree if no distinguished name is specified
            if (!distinguishedNamesWithSearchScope.Any())
            {
                distinguishedNamesWithSearchScope.Add(GetDistinguishedName(networkCredential), SearchScope.Subtree);
            }
            return distinguishedNamesWithSearchScope;
        }

        /// <summary>
        /// Binds with Secure authentication and the credential's user name and password.
        /// GetDirectoryEntryPath uses the domain DN when distinguishedName is empty. The caller
        /// owns the returned entry and must dispose it.
        /// </summary>
        private static DirectoryEntry GetDirectoryEntry(string distinguishedName, NetworkCredential networkCredential)
        {
            var username = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            return new DirectoryEntry(GetDirectoryEntryPath(distinguishedName, networkCredential), username, password, AuthenticationTypes.Secure);
        }

        /// <summary>
        /// Combines the caller's filter with the person and user condition. Only the given
        /// attributes are loaded, and the search covers the given scope below the entry.
        /// </summary>
        private static DirectorySearcher GetDirectorySearcherForUser(DirectoryEntry directoryEntry, LdapFilterExpression filter, string[] attributesToLoad, SearchScope searchScope)
        {
            var filterString = GetSearchFilterForUser(filter);
            return new DirectorySearcher(directoryEntry, filterString, attributesToLoad, searchScope);
        }

        private static DirectorySearcher GetDirectorySearcherForGroup(DirectoryEntry directoryEntry, LdapFilterExpression filter, string[] attributesToLoad, SearchScope searchScope)
        {
            var filterString = GetSearchFilterForGroup(filter);
            return new DirectorySearcher(directoryEntry, filterString, attributesToLoad, searchScope);
        }

        private static string GetDirectoryEntryPath(string distinguishedName, NetworkCredential networkCredential)
        {
            // A null or empty DN is replaced by the domain DN from the credential or from the
            // current domain.
            if (string.IsNullOrEmpty(distinguishedName))
            {
                distinguishedName = GetDistinguishedName(networkCredential);
            }

            return "LDAP://" + distinguishedName;
        }

        /// <summary>
        /// The credential's Domain is used when it is set. Otherwise Domain.GetCurrentDomain looks
        /// up the current context's domain; it throws when no domain can be reached. The domain
        /// name is then passed to ProviderUtils.GetAdDistinguishedName, and the string it returns
        /// is used as the default search root.
        /// </summary>
        private static string GetDistinguishedName(NetworkCredential networkCredential)
        {
            var domainName = default(string);
            if (networkCredential != null)
            {
                domainName = networkCredential.Domain;
            }

            if (string.IsNullOrEmpty(domainName))
            {
                domainName = Domain.GetCurrentDomain().Name;
            }

            return ProviderUtils.GetAdDistinguishedName(domainName);
        }

        /// <summary>
        /// Combines the caller's filter string with the person and user condition. For example,
        /// FilterString (sn=Smith) gives
        /// (&amp;(objectCategory=person)(objectClass=user)(sn=Smith)). A null expression or an
        /// empty string gives the condition alone. The filter string is inserted exactly as given,
        /// with its own parentheses, as GetAdUsersOrGroups also takes it.
        /// </summary>
        private static string GetSearchFilterForUser(LdapFilterExpression ldapFilterExpression)
        {
            var searchfilter = string.Empty;

            if (!string.IsNullOrEmpty(ldapFilterExpression?.FilterString))
            {
                searchfilter = ldapFilterExpression.FilterString;
            }

            return string.Format("(&(objectCategory=person)(objectClass=user){0})", searchfilter);
        }

        private static string GetSearchFilterForGroup(LdapFilterExpression ldapFilterExpression)
        {
            string searchfilter;
            if (!string.IsNullOrEmpty(ldapFilterExpression?.FilterString))
            {
                searchfilter = string.Format("(&(objectClass=group){0})", ldapFilterExpression.FilterString);
            }
            else
            {
                searchfilter = "(objectClass=group)";
            }

            return searchfilter;
        }

        /// <summary>
        /// Creates a new Active Directory user. The account used to create the user is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="adUser">The Active Directory user.</param>
        /// <param name="networkCredential">The credentials to use while trying to save the Active Directory user.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdUser"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="adUser"/> parameter is null.
        /// </exception>
        public AdUser CreateAdUser(AdUser adUser, NetworkCredential networkCredential = null)
        {
            // A null user is rejected before anything is bound or created.
            if (adUser == null)
            {
                throw new ArgumentNullException("adUser");
            }

            AdUser result;
            // The domain comes from the credential, as in the lookups. The same value is later
            // passed to SetUserAdAttrAndEmailAttr.
            var domainName = networkCredential.GetDomainName();
            var path = "LDAP://" + domainName;
            if (!string.IsNullOrEmpty(adUser.Container))
            {
                path = path + "/" + adUser.Container;
            }

            var username = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            // The new child's name is CN= followed by the sAMAccountName, so the CN and the logon
            // name are the same text. Children.Add only prepares the entry locally. This method
            // never calls CommitChanges itself, so the write happens inside
            // SetUserAdAttrAndEmailAttr, if it happens at all.
            using (var directoryEntry = new DirectoryEntry(path, username, password))
            using (var childEntry = directoryEntry.Children.Add("CN=" + adUser.Samaccountname, "user"))
            {
                // Passes true for the create case, together with the domain, the Exchange server
                // and mailbox database names from the user object, and the credential's plain user
                // name and password. A null result means no user came back, and the group step is
                // skipped.
                result = ActiveDirectoryObjects.SetUserAdAttrAndEmailAttr(childEntry, adUser, true, domainName, adUser.ExchangeServerName, adUser.MailBoxDatabaseName, username, password);
                if (result == null)
                {
                    return null;
                }

                if (adUser.Groups != null && adUser.Groups.Count > 0)
                {
                    // Groups are added only after the user exists, using the DN from the create
                    // result and not from the input. The input groups are copied into a List
                    // because AddAdUserToAdGroups takes one. The groups it returns replace the
                    // ones on the result.
                    result.Groups = AddAdUserToAdGroups(result.UserDn, new List<AdGroup>(adUser.Groups), networkCredential).AsReadOnly();
                }
            }

            return result;
        }

        /// <summary>
        /// Updates an existing Active Directory user. The account used to update the user is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="adUser">The Active Directory user.</param>
        /// <param name="addInGroups">A collection of groups to add the user to upon a successful update of the Active Directory user.
        /// Adding to a group is only done when groups are really supported from the user object.
        /// If the AdUser is from an ADAM server the Group Collection will always stay empty.</param>
        /// <param name="deleteFromGroups">A collection of groups to remove the user from upon a successful update of the Active Directory user.</param>
        /// <param name="networkCredential">The credentials to use while trying to update the Active Directory user.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdUser"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="adUser"/> parameter is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown when
        /// - the <paramref name="adUser"/> parameter doesn't provide a valid GUID.
        /// - the <paramref name="adUser"/> retried using the GUID of the <paramref name="adUser"/> parameter doesn't exist in  Ad or input value := Everyone.
        /// - the values of the <paramref name="adUser"/> parameter's Categories and Instacetype are not compatible, like:
        ///   - Categories is set to ADAM and Instacetype is not set to ADAMUSER or vice versa
        ///   - Categories is set to ACTIVEDIRECTORY and Instacetype is not set to ACTIVEDIRECTORYUSER or vice versa. 
        /// - the <paramref name="addInGroups"/> collection contains a ptimary group and an update of the <paramref name="adUser"/> is performed.
        /// - the <paramref name="deleteFromGroups"/> collection contains a ptimary group and an delete of the <paramref name="adUser"/> is performed.
        /// </exception>
        public AdUser UpdateAdUser(AdUser adUser, List<AdGroup> addInGroups = null, List<AdGroup> deleteFromGroups = null, NetworkCredential networkCredential = null)
        {
            // Null input and an empty GUID are both rejected before any directory access, because
            // the GUID is the key for every later step.
            if (adUser == null)
            {
                throw new ArgumentNullException("adUser");
            }

           if (adUser.Guid == Guid.Empty)
            {
                throw new ArgumentException("Parameter 'adUser.GUID' cannot be empty", "adUser");
            }
         
            // Loads only the primary group ID of the stored user, which is enough to compare with
            // the groups' tokens. For example, a user whose primaryGroupID is 1105 cannot be added
            // to or removed from the group whose PrimaryGroupToken is 1105. Membership in the
            // primary group is held by that attribute and not by the group's member list.
            var myaduser = GetAdUser(adUser.Guid, AdUser.Attributes.PrimaryGroupID, networkCredential);
            if (myaduser == null)
            {
                throw new ArgumentException("Wrong Parameter 'adUser'", "adUser");
            }

            // Both group checks run before ActiveDirectoryObjects is called, so a refused call
            // changes nothing in the directory.
            if (addInGroups != null && addInGroups.Any(group => group.PrimaryGroupToken == myaduser.PrimaryGroupId))
            {
                throw new ArgumentException("The AD User cannot be added to the Group with 'PrimaryGroupToken' = '" +myaduser.PrimaryGroupId+ "'", "addInGroups");
            }

            if (deleteFromGroups != null && deleteFromGroups.Any(group => group.PrimaryGroupToken == myaduser.PrimaryGroupId))
            {
                throw new ArgumentException("The AD User cannot be deleted from the Group with 'PrimaryGroupToken' = '" + myaduser.PrimaryGroupId + "'", "deleteFromGroups");
            }

            // ActiveDirectoryObjects applies the attribute, group and mailbox changes. The
            // Exchange server and database names come from the input user. A null return is turned
            // into an ArgumentException.
            var savedUser = ActiveDirectoryObjects.UpdateAdUser(adUser, addInGroups, deleteFromGroups, adUser.ExchangeServerName, adUser.MailBoxDatabaseName, networkCredential);
            if (savedUser == null)
            {
                throw new ArgumentException("Wrong Parameter 'adUser'", "adUser");
            }

            // The user is read again by GUID with all attributes, so the caller gets the stored
            // state, including the container and memberOf groups. The three quota values are then
            // taken from the update result and replace whatever the new read set.
            var result = GetAdUser(savedUser.Guid, AdUser.Attributes.All, networkCredential);
            result.MdbOverHardQuotaLimitExch = savedUser.MdbOverHardQuotaLimitExch;
            result.MdbOverQuotaLimitExch = savedUser.MdbOverQuotaLimitExch;
            result.MdbStorageQuotaExch = savedUser.MdbStorageQuotaExch;
            
            return result;
        }

        /// <summary>
        /// Deletes an Active Directory user. The account used to delete the user is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="usersid">The SID of the Active Directory user.</param>
        /// <param name="networkCredential">The credentials to use while trying to delete the Active Directory user.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="usersid"/> parameter is null.
        /// </exception>
        public void DeleteAdUser(SecurityIdentifier usersid, NetworkCredential networkCredential = null)
        {
            // A null SID is rejected before the key is built.
            if (usersid == null)
            {
                throw new ArgumentNullException("usersid");
            }
            
            // The SID is wrapped in a SingleKeyAttribute, which ActiveDirectoryObjects accepts as
            // a SID, GUID or logon-name key. Only Sid is set, so the user is found by SID.
            var unikey = new SingleKeyAttribute();
            unikey.Sid = usersid;
            ActiveDirectoryObjects.DeleteAdUser(unikey, networkCredential);
        }

        /// <summary>
        /// Deletes an Active Directory user. The account used to delete the user is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="userguid">The GUID of the Active Directory user.</param>
        /// <param name="networkCredential">The credentials to use while looking up the user in Active Directory.</param>
        /// <exception cref="ArgumentException">
        /// Thrown when the <paramref name="userguid"/> parameter is emty
        /// </exception>
        public void DeleteAdUser(Guid userguid, NetworkCredential networkCredential = null)
        {
            // Guid.Empty is rejected with an ArgumentException before any directory access.
            if (userguid == Guid.Empty)
            {
                throw new ArgumentException("Parameter 'userguid' is empty", "userguid");
            }

            SingleKeyAttribute unikey = null;
            if (userguid != Guid.Empty)
            {
                unikey = new SingleKeyAttribute();
                unikey.Guid = userguid;
            }

            // Only the Guid is set on the key, so the user to delete is found by GUID.
            ActiveDirectoryObjects.DeleteAdUser(unikey, networkCredential);
        }

        /// <summary>
        /// Indicates whether an Active Directory group is primary group of a specified user (defined from its sid)..
        /// </summary>
        /// <param name="groupSid">The SID of the Active Directory group.</param>
        /// <param name="userSid">The sid for the specified user.</param>
        /// <param name="networkCredential">The credentials to use while trying to save the Active Directory user.</param>
        /// <returns><c>true</c> if the Active Director group is primary group of the specified user; otherwise, <c>false</c>.</returns>
        public bool IsAdUserMemberOfAdGroup(SecurityIdentifier groupSid, SecurityIdentifier userSid = null, NetworkCredential networkCredential = null)
        {
            // The group SID is required. The user SID may be null and is passed on as a null key.
            if (groupSid == null)
            {
                throw new ArgumentNullException("groupSid");
            }

            // The group is always given by SID. The user key stays null unless a user SID is
            // supplied.
            SingleKeyAttribute groupattr = new SingleKeyAttribute();
            groupattr.Sid = groupSid;
            
            SingleKeyAttribute userattr = null;
            if (userSid != null )
            {
                userattr  = new SingleKeyAttribute(); userattr.Sid = userSid;
            }

            // ActiveDirectoryObjects.IsAdUserMemberOfAdGroup decides what a null user key means
            // and does the membership check.
            return ActiveDirectoryObjects.IsAdUserMemberOfAdGroup(groupattr, userattr, networkCredential);
        }

        /// <summary>
        /// Indicates whether an Active Directory group is primary group of a specified user (defined from its guid)...
        /// </summary>
        /// <param name="groupGuid">The GUID of the Active Directory group.</param>
        /// <param name="userGuid">The GUID of the Active Directory user.</param>
        /// <param name="networkCredential">The credentials to use while trying to save the Active Directory user.</param>
        /// <returns><c>true</c> if the Active Director group is primary group of the specified user; otherwise, <c>false</c>.</returns>
        public bool IsAdUserMemberOfAdGroup(Guid groupGuid, Guid userGuid, NetworkCredential networkCredential = null)
        {
  
            // The group GUID must not be empty. An empty user GUID is not an error and becomes a
            // null user key, like a null SID in the other overload.
            if (groupGuid == Guid.Empty)
            {
                throw new ArgumentException("Parameter 'groupGuid' is empty", "groupGuid");
            }

            SingleKeyAttribute groupattr = new SingleKeyAttribute();
            groupattr.Guid = groupGuid;

            SingleKeyAttribute userattr = null;
            // Only a non-empty user GUID produces a user key.
            if (userGuid != Guid.Empty)
            {
                userattr = new SingleKeyAttribute(); userattr.Guid = userGuid;
            }

            return ActiveDirectoryObjects.IsAdUserMemberOfAdGroup(groupattr, userattr, networkCredential);
        }

        /// <summary>
        /// Gets a specified Active Directory user and all nested groups. The account used to retrieve the user is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="usersid">The SID of the Active Directory user.</param>
        /// <param name="networkCredential">The credentials to use while trying to save the Active Directory user.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdUser"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="usersid"/> parameter is null.
        /// </exception>
        public AdUser GetNestedGroupsOfAdUser(SecurityIdentifier usersid, NetworkCredential networkCredential = null)
        {
            // A null SID is rejected before the key is built.
            if (usersid == null)
            {
                throw new ArgumentNullException("usersid");
            }

            var unikey = new SingleKeyAttribute();
            unikey.Sid = usersid;
            
            // Passes a null attribute list and ObjectsMember.Nested, asking for the user together
            // with nested group membership. The GetAdGroup overloads use Direct instead.
            return  ActiveDirectoryObjects.GetAdUser(unikey, null, ObjectsMember.Nested, networkCredential);
        }

        /// <summary>
        /// Gets a count of Active Directory users. The account used to retrieve the users is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="filter">A filter to narrow down the collection of requested users from Ad</param>
        /// <param name="networkCredential">The credentials to use while looking up the account in Active Directory.</param>
        /// <returns>
        /// An signed integer which returns the number of requested users from Ad
        /// </returns>
        public int GetAdUsersCount(AdFilter filter = null, string distinguishedName = null, NetworkCredential networkCredential = null)
        {
            // Only objectSid is requested, because only the response's Total is used. This keeps
            // each returned entry small.
            var attributesToLoad = new List<string> { "objectSid" };
            // GetAdUsersOrGroups in User mode runs the filtered search below distinguishedName, or
            // below its default root when that is null.
            var list = new GetAdUsersOrGroups(UserOrGroup.User);
            return list.GetAdUsersOrGroupsObjects(filter, attributesToLoad, distinguishedName, networkCredential).Total;
        }
  
        /// <summary>
        /// Adds an Active Directory user the groupsding to the <paramref name="groups"/> parameter. The account used to handle the request is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <remarks>
        /// When the <paramref name="groups"/> parameter contains a primary group, the method throws an <see cref="ArgumentException"/>.
        /// </remarks>
        /// <param name="userDn">The the distinguished name of an existing Active Directory user.</param>
        /// <param name="groups">The groups to add the given Active Directory user to.</param>
        /// <param name="networkCredential">The credentials to use while trying to add the Active Directory user to the groups.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdUser"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Ths <paramref name="userDn"/> parameter is either empty or neither a distinguished name of one user nor a distinguished name of the current user.
        /// Furthermore gets thrown when <paramref name="groups"/> parameter contains a primary group.
        /// </exception>
        public List<AdGroup> AddAdUserToAdGroups(string userDn, List<AdGroup> groups, NetworkCredential networkCredential = null)
        {
            // Only the user DN is checked here. The groups, including the primary-group check, are
            // handled by ActiveDirectoryObjects.AddAdUserToAdGroups.
            if (string.IsNullOrEmpty(userDn))
                throw new ArgumentException("Parameter 'users distinguished name' cannot be null or empty string", "userDn");
            return ActiveDirectoryObjects.AddAdUserToAdGroups(userDn, groups, networkCredential);
        }


        /// <summary>
        /// Removes an Active Directory user from the groups ding to the <paramref name="groups"/> parameter. The account used to handle the request is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <remarks>
        /// When a group defined in the <paramref name="groups"/> parameter is a primary group, the method skips the group without removing the user an delivers a special exception list
        /// </remarks>
        /// <param name="userDn">The the distinguished name of an existing Active Directory user.</param>
        /// <param name="groups">The groups to add the given Active Directory user to.</param>
        /// <param name="networkCredential">The credentials to use while trying to add the Active Directory user to the groups.</param>
        /// <returns>List [AdGroup] contining the name of groups where user is designed as primary group, not allowed to being removed. Thzs list is empty if all groups could be removed. </returns>
        /// <exception cref="ArgumentException">
        /// The <paramref name="userDn"/> parameter is either empty or neither a distinguished name of one user nor a distinguished name of the current user.
        /// </exception>
        public List<AdGroup> DeleteAdUserFromAdGroups(string userDn, List<AdGroup> groups, NetworkCredential networkCredential = null)
        {
            // Only the DN is checked here. Skipping the primary group and building the returned
            // list are left to ActiveDirectoryObjects.
            if (string.IsNullOrEmpty(userDn))
            {
                throw new ArgumentException("Parameter 'users distinguished name' cannot be null or empty string", "userDn");
            }
            return ActiveDirectoryObjects.DeleteAdUserFromAdGroups(userDn, groups, networkCredential);
        }

        /// <summary>
        /// Gets an Active Directory group asserting the specified sid. The account used to retrieve the group is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="groupsid">The SID of the Active Directory group to retrieve.</param>
        /// <param name="inAttributesToLoad">An enum type to defined which attributes have to be requested</param>
        /// <param name="networkCredential">The credentials to use while looking up the account in Active Directory.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdGroup"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="groupsid"/> parameter is null.
        /// </exception>
        public AdGroup GetAdGroup(SecurityIdentifier groupsid, AdGroup.Attributes inAttributesToLoad = AdGroup.Attributes.All, NetworkCredential networkCredential = null)
        {
            // A null SID is rejected before the attribute list is built.
            if (groupsid == null)
            {
                throw new ArgumentNullException("groupsid");
            }

            // Attributes.None (0) is passed on as a null list, not as an empty one. Any other
            // flags are turned into attribute names.
            List<string> attributesToLoad = null;
            if (inAttributesToLoad != AdGroup.Attributes.None)
            {
                attributesToLoad = inAttributesToLoad.GetAttributeList().ToList();
            }

            // Direct mode asks only for the group's own members and not for nested ones.
            return ActiveDirectoryObjects.GetAdGroup(groupsid, attributesToLoad, ObjectsMember.Direct, networkCredential);
        }

        /// <summary>
        /// Gets an Active Directory group asserting the specified guid. The account used to retrieve the group is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="groupGuid">The GUID of the Active Directory group to retrieve.</param>
        /// <param name="inAttributesToLoad">An enum type to defined which attributes have to be requested</param>
        /// <param name="networkCredential">The credentials to use while looking up the account in Active Directory.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdGroup"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown when the <paramref name="groupGuid"/> parameter is empty.
        /// </exception>
        public AdGroup GetAdGroup(Guid groupGuid, AdGroup.Attributes inAttributesToLoad = AdGroup.Attributes.All, NetworkCredential networkCredential = null)
        {
            // Guid.Empty is rejected before any directory access.
            if (groupGuid == Guid.Empty)
            {
                throw new ArgumentException("Parameter 'groupGuid' cannot be null or empty", "groupGuid");
            }

            List<string> attributesToLoad = null;
            if (inAttributesToLoad != AdGroup.Attributes.None)
            {
                attributesToLoad = inAttributesToLoad.GetAttributeList().ToList();
            }

            // Same direct lookup as the SID overload, keyed by GUID.
            return ActiveDirectoryObjects.GetAdGroup(groupGuid, attributesToLoad, ObjectsMember.Direct, networkCredential);
        }

        /// <summary>
        /// Gets an Active Directory group asserting the specified distinguished name. The account used to retrieve the group is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="distinguishedName">The distinguished name of the Active Directory group to retrieve.</param>
        /// <param name="inAttributesToLoad">An enum type to defined which attributes have to be requested</param>
        /// <param name="networkCredential">The credentials to use while looking up the account in Active Directory.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdGroup"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown when the <paramref name="distinguishedName"/> parameter is null or empty.
        /// </exception>
        public AdGroup GetAdGroup(string distinguishedName, AdGroup.Attributes inAttributesToLoad = AdGroup.Attributes.All, NetworkCredential networkCredential = null)
        {
            // A null or empty DN is rejected before escaping.
            if (string.IsNullOrEmpty(distinguishedName))
            {
                throw new ArgumentException("Parameter 'distinguishedName' cannot be null or empty string", "distinguishedName");
            }

            List<string> attributesToLoad = null;
            if (inAttributesToLoad != AdGroup.Attributes.None)
            {
                attributesToLoad = inAttributesToLoad.GetAttributeList().ToList();
            }

            // The DN goes through ProviderUtils.EscapeDistinguishedName before the lookup, so the
            // lookup receives its output and not the caller's text.
            distinguishedName = ProviderUtils.EscapeDistinguishedName(distinguishedName);
            return ActiveDirectoryObjects.GetAdGroup(distinguishedName, attributesToLoad, ObjectsMember.Direct, networkCredential);
        }

        /// <summary>
        /// Gets a specified Active Directory group and all nested users and groups as member of it. The account used to retrieve the group is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="groupSid">The SID of the Active Directory group.</param>
        /// <param name="networkCredential">The credentials to use while trying to save the Active Directory user.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdGroup"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="groupSid"/> parameter is null.
        /// </exception>
        public AdGroup GetNestedUsersAndGroupsOfAdGroup(SecurityIdentifier groupSid, NetworkCredential networkCredential = null)
        {
            if (groupSid == null)
            {
                throw new ArgumentNullException("groupSid");
            }

            // A null attribute list with Nested mode asks for the group with all nested users and
            // groups.
            return ActiveDirectoryObjects.GetAdGroup(groupSid, null, ObjectsMember.Nested, networkCredential);
        }

        /// <summary>
        /// Gets a list of Active Directory groups. The account used to retrieve the groups is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="filter">A filter to narrow down the collection of requested users from Ad</param>
        /// <param name="inAttributesToLoad">An enum type to defined which attributes have to be requested</param>
        /// <param name="distinguishedName">The distinguished name of the Active Directory container object to search under</param>
        /// <param name="networkCredential">The credentials to use while looking up the account in Active Directory.</param>
        /// <returns>
        /// A <see cref="DataContracts.AdGroup"/> object containing the specified properties
        /// </returns>
        public ResponseObjects<AdGroup> GetAdGroups(AdFilter filter = null, AdGroup.Attributes inAttributesToLoad = AdGroup.Attributes.None, string distinguishedName = null, NetworkCredential networkCredential = null)
        {
            // A null attribute list stays null when no flags are given, which is also the default.
            List<string> attributesToLoad = null;
            if (inAttributesToLoad != AdGroup.Attributes.None)
            {
                attributesToLoad = inAttributesToLoad.GetAttributeList().ToList();
                // Member is refused for list queries. The check sits inside the non-zero branch
                // because Member can only be set when the flags are non-zero.
                if (inAttributesToLoad.HasFlag(AdGroup.Attributes.Member))
                {
                    throw new ArgumentException("Wrong attribute to load 'AdGroup.Attributes.Member' ", "inAttributesToLoad");
                }
            }

            // GetAdUsersOrGroups in Group mode runs the search. Its result holds the groups in
            // AdGroupsProperties.
            var list = new GetAdUsersOrGroups(UserOrGroup.Group);
            var groups = list.GetAdUsersOrGroupsObjects(filter, attributesToLoad, distinguishedName, networkCredential);

            // Trimming happens only with a positive NumberLimit and a non-null list. With a null
            // filter, the null-conditional comparison is false, so the result is left whole and
            // MoreAvailable is set to false.
            if (filter?.NumberLimit > 0 && groups.AdGroupsProperties.Objects != null)
            {
                if (groups.AdGroupsProperties.Objects.Count > filter.NumberLimit)
                {
                    // Both branches leave exactly NumberLimit groups. When one extra group came
                    // back, only the last one is removed; otherwise the whole tail from index
                    // NumberLimit is removed. For example, with a limit of 10, 11 groups lose
                    // index 10, and 15 groups lose indices 10 to 14 through RemoveRange(10, 5).
                    if (filter.NumberLimit == groups.AdGroupsProperties.Objects.Count - 1)
                    {
                        groups.AdGroupsProperties.Objects.RemoveAt(groups.AdGroupsProperties.Objects.Count - 1);
                    }
                    else
                    {
                        groups.AdGroupsProperties.Objects.RemoveRange(filter.NumberLimit, (groups.AdGroupsProperties.Objects.Count - filter.NumberLimit));
                    }

                    // Set only when groups were cut off, telling the caller that more groups match
                    // than were returned.
                    groups.AdGroupsProperties.MoreAvailable = true;
                }
                else
                {
                    // When the count fits within the limit, the flag is cleared, replacing any
                    // value the search set.
                    groups.AdGroupsProperties.MoreAvailable = false;
                }
            }
            else
            {
                // With no limit, or no list, MoreAvailable is always false here.
                groups.AdGroupsProperties.MoreAvailable = false;
            }

            // A new response is built from the trimmed list and the flag, and is not the object
            // returned by the search.
            return new ResponseObjects<AdGroup>(groups.AdGroupsProperties.Objects, groups.AdGroupsProperties.MoreAvailable);
        }

        /// <summary>
        /// Gets a count of Active Directory groups. The account used to retrieve the users is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="filter">A filter to narrow down the collection of requested users from Ad</param>
        /// <param name="distinguishedName">The distinguished name of the Active Directory container object to search under</param>
        /// <param name="networkCredential">The credentials to use while looking up the account in Active Directory.</param>
        /// <returns>
        /// An signed integer which returns the number of requested groups from Ad
        /// </returns>
        public int GetAdGroupsCount(AdFilter filter = null, string distinguishedName = null, NetworkCredential networkCredential = null)
        {
            // Counts groups the same way GetAdUsersCount counts users. Only objectSid is loaded,
            // and only Total is used.
            var attributesToLoad = new List<string> { "objectSid" };
            var list = new GetAdUsersOrGroups(UserOrGroup.Group);
            return list.GetAdUsersOrGroupsObjects(filter, attributesToLoad, distinguishedName, networkCredential).Total;
        }

        /// <summary>
        /// Gets a list of Active Directory domain partitions. The account used to retrieve the users is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="networkCredential">The credentials to use while looking up a domain</param>
        /// <returns>
        /// A <see cref="ResponseObjects{T}"/> object containing a list of strings for the domain partitions
        /// </returns>
        public ResponseObjects<string> GetDomainPartitions(NetworkCredential networkCredential = null)
        {
            var domainPartitions = new ResponseObjects<string>();
            // Copies each DN from ActiveDirectoryObjects into a new response, and MoreAvailable is
            // not set. The foreach casts each item to string, so an item of another type would
            // throw InvalidCastException.
            foreach (string domainPartitionDN in ActiveDirectoryObjects.GetDomainPartitions(networkCredential))
            {
                domainPartitions.Objects.Add(domainPartitionDN);
            }
            return domainPartitions;
        }
  

        /// <summary>
        /// Gets a list of Active Directory organization units (ous). The account used to retrieve the ous is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="networkCredential">The credentials to use while looking up the ous.</param>
        /// <param name="isReferralChasingOptionAll"><value>true</value> indicates that all referrals will be chased in case of multiple domains
        /// otherwirse <value>flase</value> is set.</param>
        /// <returns>
        /// A <see cref="ResponseObjects{T}"/> object containing a list of strings for the ous
        /// </returns>
        public ResponseObjects<string> GetOrganisationUnits(bool isReferralChasingOptionAll = false, NetworkCredential networkCredential = null)
        {
            var organisationUnits = new ResponseObjects<string>();
            // The referral flag is passed through unchanged. Each OU DN is copied into a new
            // response.
            foreach (string ouDistinguishedName in ActiveDirectoryObjects.GetOrganisationUnits(isReferralChasingOptionAll, networkCredential))
            {
                organisationUnits.Objects.Add(ouDistinguishedName);
            }
            return organisationUnits;
        }

        /// <summary>
        /// Gets a list of Active Directory containers. The account used to retrieve the containers is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="networkCredential">The credentials to use while looking up the containers.</param>
        /// <returns>
        /// A <see cref="ResponseObjects{T}"/> object containing a list of strings for the containers
        /// </returns>
        public ResponseObjects<string> GetContainers(NetworkCredential networkCredential = null)
        {
            var containers = new ResponseObjects<string>();
            // Copies each container DN into a new response. No limit or MoreAvailable flag is
            // applied.
            foreach (string containerDistinguishedName in ActiveDirectoryObjects.GetContainers(networkCredential))
            {
                containers.Objects.Add(containerDistinguishedName);
            }
            return containers;
        }

        /// <summary>
        /// Gets the password policy objects from an AD server.
        /// </summary>
        /// <param name="networkCredential">The credentials to use while looking up the AD server.</param>
        /// <returns>
        /// Stores all settings related to a password policy of a specified computer domain.
        /// Returns <value>null</value> in case that data could not be retrieved from the AD server.
        /// </returns>
        public AdPasswordPolicy GetAdPasswordPolicy(NetworkCredential networkCredential = null)
        {
            // Passes the call straight through. ActiveDirectoryObjects decides when null is
            // returned.
            return ActiveDirectoryObjects.GetAdPasswordPolicy(networkCredential);
        }

        /// <summary>
        /// Gets <value>true</value> in case that the Ad infrastructure contains all domains of the forest (trust WTS).
        /// </summary>
        /// <param name="networkCredential">The credentials to use while looking up the AD server.</param>
        /// <returns>
        /// <value>True</value> in case that the forest contains domains and all are trusted in the current environment, otherwise <value>false</value>.
        /// </returns>
        public bool IsWtsInForest(NetworkCredential networkCredential = null)
        {
            // Passes the call straight through with the given credential; the whole forest check
            // happens in ActiveDirectoryObjects.
            return ActiveDirectoryObjects.IsWtsInForest(networkCredential);
        }

        /// <summary>
        /// Gets all domains in a forest. The account used to retrieve the domains is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="networkCredential">The credentials to use while looking up the domains.</param>
        /// <returns>
        /// A <see cref="ResponseObjects{T}"/> object containing a list of domain properties
        /// </returns>
        public ResponseObjects<DomainProperties> GetForestDomainList(NetworkCredential networkCredential = null)
        {
            // Only the Objects list of the forest result goes into the new response.
            return new ResponseObjects<DomainProperties>(ActiveDirectoryObjects.GetForestDomainList(networkCredential).Objects);
        }

        /// <summary>
        /// Gets the <see cref="ResponseObjects&lt;ExchangeDatabase&gt;"/> object containing the specified properties of the Exchange databases . The account used to retrieve the users is provided by the <paramref name="networkCredential"/> parameter.
        /// </summary>
        /// <param name="ldapserverroot">A distinguished name of a domain, in which the Exchange databases are located</param>
        /// <param name="networkCredential">The credentials to use while loading the Exchange databases.</param>
        /// <returns>
        /// A <see cref="ExchangeDatabase"/> object containing the specified properties
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown when the string distinguished name is not valid or the caller has no permission to execute this operation on the server.
        /// </exception>
        public ResponseObjects<ExchangeDatabase> GetExchangeDatabases(string ldapserverroot = null, NetworkCredential networkCredential = null)
        {
            var result = new ResponseObjects<ExchangeDatabase>();
            // A null ldapserverroot is passed through unchanged. Each database is copied into a
            // new response.
            foreach (var exchangeDatabase in ActiveDirectoryObjects.GetExchangeDatabases(ldapserverroot, networkCredential))
            {
                result.Objects.Add(exchangeDatabase);
            }

            return result;
        }

        /// <summary>
        /// Checks the existence of a single mail box database for exchange 2010 and higher with the mounted database. 
        /// This function is used to check the necessary preconditions for adding an empty mail box to an AD user.
        /// </summary>
        /// <returns>
        /// True if a single mail box database for exchange 2010 and higher with the mounted database exists.
        /// </returns>
        public bool CheckExchangeDatabaseExists(string ldapserverroot = null, NetworkCredential networkCredential = null)
        {
            // Passes the call straight through; the root and the credential may both be null.
            return ActiveDirectoryObjects.ExchangeDatabaseExists(ldapserverroot, networkCredential);
        }
  
        /// <summary>
        /// Checks the given mail address of adUser in a given mailboxdatabase.
        /// </summary>
        /// <param name="mailboxDbDn">Distinguished name of a mailbox database.</param>
        /// <param name="emailAddress">E-mail address which should be tested if it is assigned or not.</param>
        /// <param name="networkCredential">The credentials to use while looking up the mailboxdatabase.</param>
        /// <returns>
        /// True if the email address is assigned to an AD user, if not false.
        /// </returns>
        public bool IsEMailAddressInMailBoxDatabase(string mailboxDbDn, string emailAddress, NetworkCredential networkCredential = null)
        {
            // Both the database DN and the address are checked before the lookup.
            if (string.IsNullOrEmpty(mailboxDbDn))
                throw new ArgumentException("Parameter 'mailboxdatabases distinguished name' cannot be null or empty string", "mailboxDbDn");
            if (string.IsNullOrEmpty(emailAddress))
                throw new ArgumentException("Parameter 'emailAddress' cannot be null or empty string", "emailAddress");

            // Both values are passed on as given, without escaping.
            return ActiveDirectoryObjects.IsEMailAddressInMailBoxDatabase(mailboxDbDn, emailAddress, networkCredential);
        }

        /// <summary>
        /// Checks the given mail address of adUser in a given mailboxdatabase.
        /// </summary>
        /// <param name="mailboxDbDn">Distinguished name of a mailbox database.</param>
        /// <returns>
        /// True if the email address is assigned to an AD user, if not false.
        /// </returns>
        public bool IsActuelAdUsersMailBoxInMailBoxDatabase(string mailboxDbDn)
        {
            // Only the database DN is required. The user is not given at all.
            if (string.IsNullOrEmpty(mailboxDbDn))
                throw new ArgumentException("Parameter 'mailboxdatabases distinguished name' cannot be null or empty string", "mailboxDbDn");

            // Both the user key and the credential are null. The cast picks the SecurityIdentifier
            // overload, because a bare null would also fit the string overload.
            return IsAdUsersMailBoxInMailBoxDatabase(mailboxDbDn, (SecurityIdentifier)null, null);
        }

        /// <summary>
        /// Checks the given mail address of adUser in a given mailboxdatabase.
        /// </summary>
        /// <param name="mailboxDbDn">Distinguished name of a mailbox database.</param>
        /// <param name="usersid">The sid of the AD-User.</param>
        /// <param name="networkCredential">The credentials to use while looking up the mailboxdatabase.</param>
        /// <returns>
        /// True if the email address is assigned to an given user, if not false.
        /// </returns>
        public bool IsAdUsersMailBoxInMailBoxDatabase(string mailboxDbDn, SecurityIdentifier usersid, NetworkCredential networkCredential = null)
        {
            // A null SID leaves the user key null. These overloads do not reject it.
            SingleKeyAttribute userattr = null;
            if (usersid != null)
            {
                userattr = new SingleKeyAttribute(); userattr.Sid = usersid;
            }
           
            return ActiveDirectoryObjects.IsAdUsersMailBoxInMailBoxDatabase(mailboxDbDn, userattr, networkCredential);
        }

        /// <summary>
        /// Checks the given mail address of adUser in a given mailboxdatabase.
        /// </summary>
        /// <param name="mailboxDbDn">Distinguished name of a mailbox database.</param>
        /// <param name="userguid">The guid of the AD-User.</param>
        /// <param name="networkCredential">The credentials to use while looking up the mailboxdatabase.</param>
        /// <returns>
        /// True if the email address is assigned to an given user, if not false.
        /// </returns>
        public bool IsAdUsersMailBoxInMailBoxDatabase(string mailboxDbDn, Guid userguid, NetworkCredential networkCredential = null)
        {
            // An empty GUID gives a null user key, the same as a null SID.
            SingleKeyAttribute userattr = null;
            if (userguid != Guid.Empty)
            {
                userattr = new SingleKeyAttribute(); userattr.Guid = userguid;
            }

            return ActiveDirectoryObjects.IsAdUsersMailBoxInMailBoxDatabase(mailboxDbDn, userattr, networkCredential);
        }

        /// <summary>
        /// Checks the given mail address of adUser in a given mailboxdatabase.
        /// </summary>
        /// <param name="mailboxDbDn">Distinguished name of a mailbox database.</param>
        /// <param name="logonname">The logonname of the AD-User.</param>
        /// <param name="networkCredential">The credentials to use while looking up the mailboxdatabase.</param>
        /// <returns>
        /// True if the email address is assigned to an given user, if not false.
        /// </returns>
        public bool IsAdUsersMailBoxInMailBoxDatabase(string mailboxDbDn, string logonname, NetworkCredential networkCredential = null)
        {
            // A null or empty logon name gives a null user key. The name is not changed before
            // use.
            SingleKeyAttribute userattr = null;
            if (!string.IsNullOrEmpty(logonname))
            {
                userattr = new SingleKeyAttribute(); userattr.Logonname = logonname;
            }

            return ActiveDirectoryObjects.IsAdUsersMailBoxInMailBoxDatabase(mailboxDbDn, userattr, networkCredential);
        }

        /// <summary>
        /// Creates AdUser and Email attributes. This includes Active Directory and Exchange attributes. 
        /// Account used to create and update is provided in the networkcredentials parameter.
        /// </summary>
        /// <param name="usersMailBox">The CreateMailBoxforAduser object containing all required data which are required 
        /// to create a mailbox.</param>
        /// <param name="networkCredential">The NetworkCredential class holds the account delegation verifying the upper attributes.</param>
        /// <returns>
        /// The AdUserpPoperties class holds the created AdUser object containing all needed attributes.
        /// </returns>
        public AdUser CreateMailBoxForAdUser(ExchangeMailBox usersMailBox, NetworkCredential networkCredential = null)
        {
            // A null mailbox request is rejected before any directory access.
            if (usersMailBox == null)
            {
                throw new ArgumentNullException("usersMailBox");
            }

            // true selects the create case. The Exchange server and mailbox database names come
            // from the mailbox object. A null result becomes an ArgumentException.
            var savedUser = ActiveDirectoryObjects.CreateOrUpdateMailBoxForAdUser(usersMailBox.ExchangeServerName, usersMailBox.MailBoxDatabaseName, true, usersMailBox, networkCredential);
            if (savedUser == null)
            {
                throw new ArgumentException("Wrong Parameter 'usersMailBox' ", "usersMailBox");
            }

            // The user is read again by the GUID returned from the mailbox operation, with all
            // attributes. A failed read is also reported as a bad parameter.
            var result = GetAdUser(savedUser.Guid, AdUser.Attributes.All, networkCredential);
            if (result == null)
            {
                throw new ArgumentException("Wrong Parameter 'usersMailBox' ", "usersMailBox");
            }

            // The three quota values come from the mailbox operation's result and replace the ones
            // from the new read.
            result.MdbOverHardQuotaLimitExch = savedUser.MdbOverHardQuotaLimitExch;
            result.MdbOverQuotaLimitExch = savedUser.MdbOverQuotaLimitExch;
            result.MdbStorageQuotaExch = savedUser.MdbStorageQuotaExch;
            
            return result;
        }

        /// <summary>
        /// Updates AdUser and Email attributes. This includes Active Directory and Exchange attributes. 
        /// Account used to create and update is provided in the networkcredentials parameter.
        /// </summary>
        /// <param name="usersMailBox">The CreateMailBoxforAduser object containing all required data which are required 
        /// to create a mailbox.</param>
        /// <param name="networkCredential">The NetworkCredential class holds the account delegation verifying the upper attributes.</param>
        /// <returns>
        /// The AdUserpPoperties class holds the created AdUser object containing all needed attributes.
        /// </returns>
        public AdUser UpdateMailBoxForAdUser(ExchangeMailBox usersMailBox, NetworkCredential networkCredential = null)
        {
            if (usersMailBox == null)
            {
                throw new ArgumentNullException("usersMailBox");
            }

            // Updating needs the user object's GUID. The create path does not check it here.
            if (usersMailBox.UserObjectGuid == Guid.Empty)
            {
                throw new ArgumentException("Parameter 'usersMailBox.GUID' cannot be  empty", "usersMailBox");
            }

            // false selects the update case. Otherwise it is the same call as in
            // CreateMailBoxForAdUser.
            var savedUser = ActiveDirectoryObjects.CreateOrUpdateMailBoxForAdUser(usersMailBox.ExchangeServerName, usersMailBox.MailBoxDatabaseName, false, usersMailBox, networkCredential);
            if (savedUser == null)
            {
                throw new ArgumentException("Wrong Parameter 'usersMailBox' ", "usersMailBox");
            }

            // Same read-back and quota copy as in the create path.
            var result = GetAdUser(savedUser.Guid, AdUser.Attributes.All, networkCredential);
            result.MdbOverHardQuotaLimitExch = savedUser.MdbOverHardQuotaLimitExch;
            result.MdbOverQuotaLimitExch = savedUser.MdbOverQuotaLimitExch;
            result.MdbStorageQuotaExch = savedUser.MdbStorageQuotaExch;
            
            return result;
        }
        #endregion

        #region  Local Machine

        /// <summary>
        /// Gets a list of local users of the local machine. The account used to retrieve the user list is the account the calling process is running under.
        /// </summary>
        /// <param name="attributesToLoad">Configuration flags which can be used to control which attributes of a LocalUser will be loaded</param>
        /// <param name="filter">A filter to narrow down the collection of requested users</param>
        /// <returns>A list of <see cref="LocalUser"/> objects containing the specified properties</returns>
        public ResponseObjects<LocalUser> GetLocalUsers(LocalUser.Attributes attributesToLoad = LocalUser.Attributes.All, LocalFilter filter = null)
        {
            // The flags are turned into a list of attribute names. The filter, which may be null,
            // is passed to GetLocalUserObjects, and only the users part of its response is
            // returned.
            var responseLocalUsersOrGroups = GetLocalUserObjects.GetLocalUsers(filter,attributesToLoad.GetAttributeList().ToList());

            return responseLocalUsersOrGroups.LocalUsersProperties;
        }

        /// <summary>
        /// Gets a local users of the local machine. The account used to retrieve the user list is the account the calling process is running under.
        /// </summary>
        /// <param name="sid">The SID of the local user to load</param>
        /// <param name="attributesToLoad">Configuration flags which can be used to control which attributes of a LocalUser will be loaded</param>
        /// <returns>A list of <see cref="LocalUser"/> objects containing the specified properties</returns>
        public LocalUser GetLocalUser(SecurityIdentifier sid, LocalUser.Attributes attributesToLoad = LocalUser.Attributes.All)
        {
            var filter = new LocalFilter();
            // A given SID is the only filter condition.
            if (sid != null)
            {
                filter.ObjectSids.Add(sid);
            }
            else
            {
                // Get the current login name where both the user name and domain are in the form of 'domain\name'.  
                // For example 'myserver\jdoe'  
                string loginname = null;
                var user = WindowsIdentity.GetCurrent();
                if (user != null)
                {
                    loginname = user.Name;
                    if (!loginname.StartsWith(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                }

                filter.LogonNames.Add(loginname);
            }

            // Only the first match is returned. No match gives null.
            var responseLocalUsersOrGroups = GetLocalUserObjects.GetLocalUsers(filter, attributesToLoad.GetAttributeList());

            if (responseLocalUsersOrGroups.LocalUsersProperties.Objects != null && 
                responseLocalUsersOrGroups.LocalUsersProperties.Objects.Count > 0)
            {
                return responseLocalUsersOrGroups.LocalUsersProperties.Objects[0];
            }
            
            return null;
        }

        /// <summary>
        /// Gets a local users of the local machine. The account used to retrieve the user list is the account the calling process is running under.
        /// </summary>
        /// <param name="logonname">The login name of the local user to load</param>
        /// <param name="attributesToLoad">Configuration flags which can be used to control which attributes of a LocalUser will be loaded</param>
        /// <returns>A list of <see cref="LocalUser"/> objects containing the specified properties</returns>
        public LocalUser GetLocalUser(string logonname, LocalUser.Attributes attributesToLoad = LocalUser.Attributes.All)
        {
            var filter = new LocalFilter();
            if (!string.IsNullOrEmpty(logonname))
            {
                // A name that already contains a backslash counts as qualified and is used as it
                // is. Any other name is prefixed with the machine name and one backslash (MACHINE\name).
                if (logonname.Contains(@"\"))
                {
                    filter.LogonNames.Add(logonname);
                }
                else
                {
                    filter.LogonNames.Add(Environment.MachineName + @"\" + logonname);
                }
            }
            else
            {
                // Get the current login name where both the user name and domain are in the form of 'domain\name'.  
                // For example 'myserver\jdoe'  
                string loginname = null;
                // With no logon name, the same rule as the SID overload applies: only a current
                // identity from this machine is searched, otherwise null is returned.
                var user = WindowsIdentity.GetCurrent();
                if (user != null)
                {
                    loginname = user.Name;
                    if (!loginname.StartsWith(Environment.MachineName,StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                }

                filter.LogonNames.Add(loginname);
            }

            // The first match is returned, or null when there is none.
            var responseLocalUsersOrGroups = GetLocalUserObjects.GetLocalUsers(filter,attributesToLoad.GetAttributeList());

            if (responseLocalUsersOrGroups.LocalUsersProperties.Objects != null &&
                responseLocalUsersOrGroups.LocalUsersProperties.Objects.Count > 0)
            {
                return responseLocalUsersOrGroups.LocalUsersProperties.Objects[0];
            }
            
            return null;
        }

        /// <summary>
        /// Gets a list of local groups of the local machine. The account used to retrieve the user list is the account the calling process is running under.
        /// </summary>
        /// <param name="groupsid">The SID of the local group to load</param>
        /// <param name="attributesToLoad">Configuration flags which can be used to control which attributes of a LocalGroup will be loaded</param>
        /// <returns>A list of <see cref="LocalGroup"/> objects containing the specified properties</returns>
        public LocalGroup GetLocalGroup(SecurityIdentifier groupsid, LocalGroup.Attributes attributesToLoad = LocalGroup.Attributes.All)
        {
            var filter = new LocalFilter();
            if (groupsid != null)
            {
                filter.ObjectSids.Add(groupsid);
            }
            else
            {
                // A null SID throws here, unlike GetLocalUser, which falls back to the current
                // identity.
                throw new ArgumentNullException("groupsid");
            }
            var responseLocalUsersOrGroups = GetLocalGroupObjects.GetLocalGroups(filter,attributesToLoad.GetAttributeList());
            // Each level of the response is checked for null before the first group is taken. No
            // match gives null.
            if (responseLocalUsersOrGroups != null &&
                responseLocalUsersOrGroups.LocalGroupsProperties != null &&
                responseLocalUsersOrGroups.LocalGroupsProperties.Objects != null &&
                responseLocalUsersOrGroups.LocalGroupsProperties.Objects.Count > 0 )
            {
                return responseLocalUsersOrGroups.LocalGroupsProperties.Objects[0];
            }
            
            return null;
        }

        /// <summary>
        /// Gets a list of local groups of the local machine. The account used to retrieve the user list is the account the calling process is running under.
        /// </summary>
        /// <param name="logonname">The login name of the local group to load</param>
        /// <param name="attributesToLoad">Configuration flags which can be used to control which attributes of a LocalGroup will be loaded</param>
        /// <returns>A list of <see cref="LocalGroup"/> objects containing the specified properties</returns>
        public LocalGroup GetLocalGroup(string logonname, LocalGroup.Attributes attributesToLoad = LocalGroup.Attributes.All)
        {
            var filter = new LocalFilter();
            if (!string.IsNullOrEmpty(logonname))
            {
                // Group names follow the same rule as user names: a name with a backslash is used
                // as it is, any other name gets the machine prefix.
                if (logonname.Contains(@"\"))
                {
                    filter.LogonNames.Add(logonname);
                }
                else
                {
                    filter.LogonNames.Add(Environment.MachineName + @"\" + logonname);
                }
            }
            else
            {
                // An empty group name is an error here. Nothing falls back to the current
                // identity.
                throw new ArgumentException("Parameter 'logonname' cannot be null or empty string", "logonname");
            }
            var responseLocalUsersOrGroups = GetLocalGroupObjects.GetLocalGroups(filter,attributesToLoad.GetAttributeList());
            // The null-conditional chain gives null for a missing response or list. Then the
            // method returns null.
            if (responseLocalUsersOrGroups?.LocalGroupsProperties?.Objects != null &&
                responseLocalUsersOrGroups.LocalGroupsProperties.Objects.Count > 0)
            {
                return responseLocalUsersOrGroups.LocalGroupsProperties.Objects[0];
            }
       
            return null;
        }

        /// <summary>
        /// Indicates whether a local user is the primary group of a specified user of the local machine. 
        /// The account used to retrieve the user is the account the calling process is running under.
        /// </summary>
        /// <param name="groupsid">The SID of the local group to load</param>
        /// <param name="usersid">The SID of the local user to load</param>
        /// <returns><c>true</c> if the local user is the primary group of the specified user; otherwise, <c>false</c>.</returns>
        public bool IsLocalUserMemberOfLocalGroup(SecurityIdentifier groupsid, SecurityIdentifier usersid = null)
        {
            // The group SID is required. A null user SID becomes a null key for
            // GetLocalUserObjects.
            if (groupsid == null)
            {
                throw new ArgumentNullException("groupsid");
            }

            SingleKeyAttribute groupattr = new SingleKeyAttribute();
            groupattr.Sid = groupsid;

            SingleKeyAttribute userattr = null;
            if (usersid != null)
            {
                userattr = new SingleKeyAttribute();
                userattr.Sid = usersid;
            }

            // The membership test is done by GetLocalUserObjects, which gets the group key and the
            // possibly null user key.
            return GetLocalUserObjects.IsLocalUserMemberOfLocalGroup(groupattr, userattr);
        }

        /// <summary>
        /// Indicates whether a local user is the primary group of a specified user of the local machine. 
        /// The account used to retrieve the user is the account the calling process is running under.
        /// </summary>
        /// <param name="grouplogonname">The login name of the local group to load</param>
        /// <param name="userlogonname">The login name of the local user to load</param>
        /// <returns><c>true</c> if the local group is the primary group of the specified user; otherwise, <c>false</c>.</returns>
        public bool IsLocalUserMemberOfLocalGroup(string grouplogonname, string userlogonname = null)
        {
            // The group name is required. The user name is optional, and an empty one becomes a
            // null key.
            if (string.IsNullOrEmpty(grouplogonname))
            {
                throw new ArgumentException("Parameter 'grouplogonname' cannot be null or empty string", "grouplogonname");
            }

            SingleKeyAttribute groupattr = new SingleKeyAttribute();
            groupattr.Logonname = grouplogonname;

            SingleKeyAttribute userattr = null;
            if (!string.IsNullOrEmpty(userlogonname))
            {
                userattr = new SingleKeyAttribute();
                userattr.Logonname = userlogonname;
            }

            // Names are passed on as given, without the machine prefix that GetLocalGroup adds.
            return GetLocalUserObjects.IsLocalUserMemberOfLocalGroup(groupattr, userattr);
        }

        /// <summary>
        /// Gets a list of local groups of the local machine. The account used to retrieve the user list is the account the calling process is running under.
        /// </summary>
        /// <param name="attributesToLoad">Configuration flags which can be used to control which attributes of a LocalGroups will be loaded</param>
        /// <param name="filter">A filter to narrow down the collection of requested users</param>
        /// <returns>A list of <see cref="LocalGroup"/> objects containing the specified properties</returns>
        public ResponseObjects<LocalGroup> GetLocalGroups(LocalGroup.Attributes attributesToLoad = LocalGroup.Attributes.All, LocalFilter filter = null)
        {
            // A null filter is passed on unchanged. Only the groups part of the response is
            // returned.
            var responseLocalUsersOrGroups = GetLocalGroupObjects.GetLocalGroups(filter, attributesToLoad.GetAttributeList());
            return responseLocalUsersOrGroups.LocalGroupsProperties;
        }

        /// <summary>
        /// Gets a count of local users. The account used to retrieve the users is the account the calling process is running under.
        /// </summary>
        /// <param name="filter">A filter to narrow down the collection of requested users</param>
        /// <returns>
        /// An signed integer which returns the number of requested users
        /// </returns>
        /// <see cref="LocalUser.Attributes"/>
        public int GetLocalUsersCount(LocalFilter filter = null)
        {
            // Only SID is loaded, because only Total is used for the count.
            var attributesToLoad = new List<string> { "SID" };
            var localUsersInfo = GetLocalUserObjects.GetLocalUsers(filter, attributesToLoad);
            return localUsersInfo.Total;
        }

        /// <summary>
        /// Gets a count of local groups. The account used to retrieve the users is the account the calling process is running under.
        /// </summary>
        /// <param name="filter">A filter to narrow down the collection of requested groups</param>
        /// <returns>
        /// An signed integer which returns the number of requested groups
        /// </returns>
        /// <see cref="LocalGroup.Attributes"/>
        public int GetLocalGroupsCount(LocalFilter filter = null)
        {
            // Counts groups in the same way, loading only SID and returning Total.
            var attributesToLoad = new List<string> { "SID" };
            var localGroupsInfo = GetLocalGroupObjects.GetLocalGroups(filter, attributesToLoad);
            return localGroupsInfo.Total;
        }

        /// <summary>
        /// Gets local password policy attributes.  The account used to retrieve the policy is the account the calling process is running under.
        /// </summary>
        /// <returns>
        /// LocalPasswordPolicy include local password attributes of the local machine
        /// </returns>
        public LocalPasswordPolicy GetLocalPasswordPolicy()
        {
            // The policy object starts with the values its constructor gives. Settings not found
            // below keep those values.
            var passwordpolicy = new LocalPasswordPolicy();
            
            // Reads the local machine (\\.) RSoP computer namespace, which holds the security
            // settings applied by policy. Boolean and numeric settings are in two different WMI
            // classes, so two queries are run.
            var manscope = new ManagementScope(@"\\.\root\RSOP\Computer");
            
            using (var booleanSettingsSearcher = new ManagementObjectSearcher(manscope, new ObjectQuery("SELECT * FROM RSOP_SecuritySettingBoolean")))
            {
                foreach (var mo in booleanSettingsSearcher.Get())
                {
                    // KeyName is compared case-insensitively with the invariant culture. Setting
                    // is unboxed to bool, so a value of any other type throws
                    // InvalidCastException. Keys that are not matched are ignored.
                    if ((string.Compare(mo["KeyName"].ToString(), "ClearTextPassword", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
                    {
                        passwordpolicy.ClearTextPassword = (bool)mo["Setting"];
                    }
                    else if ((string.Compare(mo["KeyName"].ToString(), "PasswordComplexity", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
                    {
                        passwordpolicy.PasswordComplexity = (bool)mo["Setting"];
                    }                    
                }

                // Numeric settings are unboxed to uint, the type WMI uses for uint32 values. This
                // query is nested inside the first one, but the two results do not depend on each
                // other.
                using (var numericSettingsSearcher = new ManagementObjectSearcher(manscope, new ObjectQuery("SELECT * FROM RSOP_SecuritySettingNumeric")))
                {
                    foreach (var mo in numericSettingsSearcher.Get())
                    {
                        // Each known key fills one property. If a key appears more than once, the
                        // last value read wins.
                        if ((string.Compare(mo["KeyName"].ToString(), "MaximumPasswordAge", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
                        {
                            passwordpolicy.MaximumPasswordAge = (uint)mo["Setting"];
                        }
                        else if ((string.Compare(mo["KeyName"].ToString(), "MinimumPasswordAge", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
                        {
                            passwordpolicy.MinimumPasswordAge = (uint)mo["Setting"];
                        }
                        else if ((string.Compare(mo["KeyName"].ToString(), "MinimumPasswordLength", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
                        {
                            passwordpolicy.MinimumPasswordLength = (uint)mo["Setting"];
                        }
                        else if ((string.Compare(mo["KeyName"].ToString(), "PasswordHistorySize", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
                        {
                            passwordpolicy.PasswordHistorySize = (uint)mo["Setting"];
                        }
                    }
                }
            }   
            // The returned properties are those found in RSoP, and the rest keep their constructor
            // values.
            return passwordpolicy;
        }

        /// <summary>
        /// Creates LocalUser on the local machine . The account used to create and update is provided in the networkcredentials parameter.
        /// </summary>
        /// <param name="localUser">The localUser object containing all required data which are required 
        /// to create a local user.</param>
        /// <returns>
        /// The LocalUser class holds the created LocalUser object containing all needed attributes.
        /// </returns>
        public LocalUser CreateLocalUser(LocalUser localUser)
        {
            if (localUser == null)
            {
                throw new ArgumentNullException("localUser");
            }

            // A logon name and a password are both required before anything is created. The German
            // messages state which one is missing.
            if (string.IsNullOrEmpty(localUser.Name))
            {
                throw new ArgumentException("Es wurde kein Anmeldename angegeben.", "localUser");
            }

            if (string.IsNullOrEmpty(localUser.Password))
            {
                throw new ArgumentException("Es wurde kein Kennwort angegeben.", "localUser");
            }

            // Groups attached to the user object are passed along, so membership is set as part of
            // creating the user.
            var addLocalGroups = localUser.GetGroups();

            return LocalMethods.CreateLocalUser(localUser, addLocalGroups);
        }

        /// <summary>
        /// Update LocalUser on the local machine . The account used to create and update is provided in the networkcredentials parameter.
        /// </summary>
        /// <param name="localUser">The localUser object containing all required data which are required 
        /// to create a local user.</param>
        /// <returns>
        /// The LocalUser class holds the created LocalUser object containing all needed attributes.
        /// </returns>
        public LocalUser UpdateLocalUser(LocalUser localUser)
        {
            // Passes null for both group lists, which the main overload turns into empty SID
            // lists.
            return UpdateLocalUser(localUser,null,null);
        }

        /// <summary>
        /// Update LocalUser on the local machine . The account used to create and update is provided in the networkcredentials parameter.
        /// </summary>
        /// <param name="localUser">The localUser object containing all required data which are required 
        /// to create a local user.</param>
        /// <param name="localGroupsToAdd">List of local groups to be added to user.</param>
        /// <param name="localGroupsToDel">List of local groups to be removed from user.</param>
        /// <returns>
        /// The LocalUser class holds the created LocalUser object containing all needed attributes.
        /// </returns>
        public LocalUser UpdateLocalUser(LocalUser localUser, List<LocalGroup> localGroupsToAdd, List<LocalGroup> localGroupsToDel)
        {
            if (localUser == null)
            {
                throw new ArgumentNullException("localUser");
            }

            // The SID identifies the user to update.
            if (localUser.Sid == null)
            {
                throw new ArgumentException("Parameter 'taskUser.Sid' cannot be null", "localUser");
            }

            // Groups are reduced to their SID strings. Every group is checked first, so a group
            // without a SID throws before LocalMethods is called and nothing is changed.
            var localGroupSidsToAdd = new List<String>();
            var localGroupSidsToDel = new List<String>();

            if (localGroupsToAdd != null)
            {
                foreach (var localGroupItem in localGroupsToAdd)
                {
                    if (localGroupItem.Sid == null)
                    {
                        throw new ArgumentException("Sid cannot be null", "localGroupsToAdd");
                    }
                    localGroupSidsToAdd.Add(localGroupItem.Sid.ToString());
                    
                }
            }

            if (localGroupsToDel != null)
            {
                foreach (var localGroupItem in localGroupsToDel)
                {
                    if (localGroupItem.Sid == null)
                    {
                        throw new ArgumentException("Sid cannot be null", "localGroupsToDel");
                    }
                    localGroupSidsToDel.Add(localGroupItem.Sid.ToString());
                }
            }
            // LocalMethods receives the user and two lists of SID strings, which are empty when no
            // groups were given.
            return LocalMethods.UpdateLocalUser(localUser, localGroupSidsToAdd, localGroupSidsToDel);
        }

        /// <summary>
        /// Removes specified LocalUser on the local machine . The account used to delete this user is provided in the networkcredentials parameter.
        /// </summary>
        /// <param name="localUser">The localUser object containing all required data which are required 
        /// to create a local user.</param>
        public void DeleteLocalUser(LocalUser localUser)
        {
            if (localUser == null)
            {
                throw new ArgumentNullException("localUser");
            }

            // The SID is the only key checked before deletion.
            if (localUser.Sid == null)
            {
                throw new ArgumentException("Parameter 'taskUser.Sid' cannot be null", "localUser");
            }

            // The object is passed whole to LocalMethods.DeleteLocalUser, which performs the
            // deletion.
            LocalMethods.DeleteLocalUser(localUser);
        }

        #endregion

        /* Constructor */
        private WindowsIdentityProvider() { }

        /* instance and lock variable for synchronization */
        private static volatile IWindowsIdentityProvider instance;
        /// <summary>
        /// A private lock object used only by GetInstance, so no outside code can lock on it and
        /// block creation of the instance.
        /// </summary>
        private static readonly object LockObject = new object();

    }
}
