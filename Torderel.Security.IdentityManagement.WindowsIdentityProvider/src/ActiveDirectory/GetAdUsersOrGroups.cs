/*
 * Queries Active Directory over LDAP for user or group entries and returns them, or only their
 * count, in a ResponseAdUsersOrGroups. The constructor fixes the object kind and a default
 * attribute list. GetAdUsersOrGroupsObjects normalises the AdFilter and credentials and turns
 * logon names, GUIDs, SIDs and distinguished names into filter terms. It then calls
 * GetQueriedUsersOrGroups, which opens the connection, has SetSearchFilter build the paged
 * SearchRequest, and lets GetReturnProperties follow page cookies until the last page. The filter,
 * requested attributes and page size are instance fields written by the public method and read by
 * the private steps, so those steps always see the values of the latest call. Results are sorted
 * by the server for one sort key and in memory for several.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Text;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.Comparer;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory
{
    #region declarations

    /// <summary>
    ///     get ad user or group list.
    /// </summary>
    internal class GetAdUsersOrGroups
    {
        #endregion #region declarations

        #region constructor

        /// <summary>
        /// Only the attribute list for the chosen kind is built and the other stays null, so code
        /// that reads adUserProperties or adGroupProperties must branch on userOrGroup first, as
        /// SetSearchFilter does.
        /// </summary>
        protected internal GetAdUsersOrGroups(UserOrGroup inputUserOrGroup)
        {
            userOrGroup = inputUserOrGroup;
            // Default of 1000 entries per page. A filter Pagesize or a smaller size limit may
            // replace it later, and because it is a field, a lowered value carries over to later
            // calls on the same instance.
            pagesize = 1000;
            if (userOrGroup == UserOrGroup.User)
            {
                // Default user attributes, requested only when the caller passes no attribute
                // list.
                adUserProperties = new List<string>
                {                        // ctx.TypeName User
                    "description",       // text
                    "displayName",       // text
                    "mail",              // text
                    "givenName",         //=first name
                    "objectGUID",        //propertyConverter.UidToGuid(), objectGUID
                    "pwdLastSet",        //propertyConverter.FileTimeLongToDateTime()
                    "primaryGroupID",    // = pGid
                    "proxyAddresses",    // //AdObjectProperty list
                    "scriptPath",        // text
                    "objectSid",        //propertyConverter.SidToString(), objectSid
                    "sAMAccountName",   // text logon
                    "sn",               //text = last name
                    "userAccountControl",//ValidateAccountControl
                    "telephoneNumber",  //text
                    "mDBUseDefaults", //Exchange
                    "mDBStorageQuota",//Exchange
                    "mDBOverQuotaLimit",//Exchange
                    "mDBOverHardQuotaLimit",//Exchange
                    "homeMDB",//Exchange
                    "msExchHomeServerName"//Exchange
                };
            }
            else
            {
                // Default group attributes, used in the request and again when
                // GetReturnPropertiesAdGroup fills an AdGroup without a caller list.
                adGroupProperties = new List<string>
                {
                    "description",
                    "distinguishedName",
                    "groupType",           //groupType > 0 ESecurityGroups.Universal || groupType < 0 ESecurityGroups.Global
                    "name",
                    "objectSid",
                    "objectGUID",
                    "primaryGroupToken",
                    "isDeleted"
                };
            }
        }

        #endregion #region constructor

        #region methods

        /// <summary>
        ///     Active Directory 上查找对象，不在本地域时需要输入域DNS名称与服务器/用户名/密码，在本地域时，这些信息可以省略
        /// 	返回用户们的基本信息
        /// </summary>
        /// <returns>用户对象实体类</returns>
        protected internal ResponseAdUsersOrGroups GetAdUsersOrGroupsObjects(
            Common.Filter.AdFilter inputFilter = null, List<string> inputAttributesToLoad = null,
            string inputdistinguishedName = null,
            NetworkCredential networkCredential = null)
        {
            // Domain, user name and password come from the credential through extension methods.
            // The domain also becomes the LDAP server name in GetQueriedUsersOrGroups.
            var domain = networkCredential.GetDomainName();
            var distinguishedName = inputdistinguishedName;
            // A missing filter becomes an empty AdFilter, so the steps below can read its members
            // directly.
            filter = inputFilter ?? new Common.Filter.AdFilter();
            // A fresh list, so the userAccountControl added below never lands in the caller's
            // list.
            attributesToLoad = new List<string>();
            if (inputAttributesToLoad != null)
            {
                attributesToLoad.AddRange(inputAttributesToLoad);
            }

            // Enabled, PasswordNeverExpires and UserCannotChangePassword are not fetched by name.
            // userAccountControl is added once so they can be worked out from it; a request for
            // Enabled alone becomes Enabled plus userAccountControl.
            if (attributesToLoad.Contains("Enabled") || attributesToLoad.Contains("PasswordNeverExpires") || attributesToLoad.Contains("UserCannotChangePassword"))
            {
                if (!attributesToLoad.Contains("userAccountControl"))
                {
                    attributesToLoad.Add("userAccountControl");
                }
            }

            // Without a domain in the credential, the current machine's domain is used, and the
            // search base is derived from it unless a distinguished name was given.
            if (string.IsNullOrEmpty(domain))
            {
                using (var currentDomain = global::System.DirectoryServices.ActiveDirectory.Domain.GetCurrentDomain())
                {
                    domain = currentDomain.Name;
                }

                if (string.IsNullOrEmpty(distinguishedName))
                {
                    distinguishedName = ProviderUtils.GetAdDistinguishedName(domain);
                }
            }

            // An explicit domain with no search base gets its base derived from the domain name.
            if (!string.IsNullOrEmpty(domain) && string.IsNullOrEmpty(distinguishedName))
            {
                distinguishedName = ProviderUtils.GetAdDistinguishedName(domain);
            }

            // Distinct results without a chosen attribute fall back to objectGUID, for users and
            // groups alike.
            if (filter.SpecialParametersFromAdFilter.IsDistinct && filter.SpecialParametersFromAdFilter.DistinctAttr == null)
            {
                filter.SpecialParametersFromAdFilter.DistinctAttr = userOrGroup == UserOrGroup.User ? "objectGUID" : "objectGUID";
            }

            // A positive Pagesize from the filter replaces the current page size before
            // SetSearchFilter may lower it further.
            if (filter.SpecialParametersFromAdFilter.Pagesize > 0)
            {
                pagesize = filter.SpecialParametersFromAdFilter.Pagesize;
            }

            var responsestep = new ResponseAdUsersOrGroups();
            // Each indexed value becomes one parenthesised equality term, and SetSearchFilter ORs
            // them when there are several.
            var rangeofindexedobjects = new List<string>();
            if (userOrGroup == UserOrGroup.User)
            {
                // Users match logon names on sAMAccountName, escaped so characters such as * or (
                // cannot alter the filter structure.
                if (filter.LogonNames.Any())
                {
                    //only for adstandardsearch
                    rangeofindexedobjects.AddRange(filter.LogonNames.Select(logname => "(sAMAccountName=" + EscapeLdapFilterValue(logname) + ")"));
                }

                // GUID terms are built by ProviderUtils.GetStringWithSlashFromBytes from the
                // GUID's byte array instead of by EscapeLdapFilterValue.
                if (filter.ObjectGuids.Any())
                {
                    rangeofindexedobjects.AddRange(filter.ObjectGuids.Select(guid => "(objectGUID=" + ProviderUtils.GetStringWithSlashFromBytes(guid.ToByteArray()) + ")"));
                }

                if (filter.ObjectSids.Any())
                {
                    rangeofindexedobjects.AddRange(filter.ObjectSids.Select(sid => "(objectSid=" + EscapeLdapFilterValue(Convert.ToString(sid)) + ")"));
                }

                if (filter.SpecialParametersFromAdFilter.DistinguishedNames.Any())
                {
                    rangeofindexedobjects.AddRange(filter.SpecialParametersFromAdFilter.DistinguishedNames.Select(dn => "(distinguishedName=" + EscapeLdapFilterValue(dn) + ")"));
                }
            }
            else
            {
                // Groups match logon names against name.
                if (filter.LogonNames.Any())
                {
                    //only for adstandardsearch
                    rangeofindexedobjects.AddRange(filter.LogonNames.Select(logname => "(name=" + EscapeLdapFilterValue(logname) + ")"));
                }

                if (filter.ObjectGuids.Any())
                {
                    rangeofindexedobjects.AddRange(filter.ObjectGuids.Select(guid => "(objectGUID=" + ProviderUtils.GetStringWithSlashFromBytes(guid.ToByteArray()) + ")"));
                }

                if (filter.ObjectSids.Any())
                {
                    rangeofindexedobjects.AddRange(filter.ObjectSids.Select(sid => "(objectSid=" + EscapeLdapFilterValue(Convert.ToString(sid)) + ")"));
                }

                if (filter.SpecialParametersFromAdFilter.DistinguishedNames.Any())
                {
                    rangeofindexedobjects.AddRange(filter.SpecialParametersFromAdFilter.DistinguishedNames.Select(dn => "(distinguishedName=" + EscapeLdapFilterValue(dn) + ")"));
                }
            }

            var user = networkCredential.GetUserName();
            var password = networkCredential.GetPassword();
            // Fills responsestep with entries or a count; the sort below works on the lists filled
            // here.
            GetQueriedUsersOrGroups(responsestep, domain, distinguishedName, user, password, rangeofindexedobjects);
            // The in-memory sort runs only in entry mode and only with two or more sort keys. A
            // single key is sent to the server as a sort control by SetSearchFilter.
            if (filter.SubjectType.Equals(SubjectType.Attribute))
            {
                //  only needed with standard search without paging!
                if (filter.SpecialParametersFromAdFilter.Sortproperties != null && (filter.SpecialParametersFromAdFilter.Sortproperties.Count > 1))
                {
                    if (userOrGroup == UserOrGroup.User)
                    {
                        var aduserComparer = new ListAdUserSortComparer { Sortproperties = filter.SpecialParametersFromAdFilter.Sortproperties };
                        responsestep.AdUsersProperties.Objects.Sort(aduserComparer);
                    }
                    else
                    {
                        var adgroupComparer = new ListAdGroupSortComparer { SortProperties = filter.SpecialParametersFromAdFilter.Sortproperties };
                        responsestep.AdGroupsProperties.Objects.Sort(adgroupComparer);
                    }
                }
            }

            return responsestep;
        }

        private void GetQueriedUsersOrGroups(ResponseAdUsersOrGroups responsestep, string domain, string distinguishedName, string user, string password, List<string> rangeofindexedobjects)
        {
            // The credential is attached only when a user name is present; otherwise the
            // connection keeps its default credentials.
            var credential = new NetworkCredential(user, password, domain);
            // The domain name is the connection target, and the using block disposes the
            // connection after all pages are read.
            using (var connection = new LdapConnection(domain))
            {
                if (user != null)
                {
                    connection.Credential = credential;
                }

                // TimeSpan.MinValue marks an unset ServerTimeout, leaving the connection's own
                // timeout in place.
                if (filter != null && filter.SpecialParametersFromAdFilter.ServerTimeout != TimeSpan.MinValue)
                {
                    connection.Timeout = filter.SpecialParametersFromAdFilter.ServerTimeout;
                }

                var myRequest = SetSearchFilter(distinguishedName, rangeofindexedobjects);
                GetReturnProperties(connection, myRequest, responsestep);
            }
        }

        #endregion #region methods

        #region private
        #region standard methods

        #endregion #region methods

        #region settings

        /// <summary>
        /// Builds the SearchRequest with paging, scope, domain search option, optional server sort,
        /// the LDAP filter and the attribute list. It returns the request with its paging control
        /// so GetReturnProperties can set page cookies on it.
        /// </summary>
        private MyRequest SetSearchFilter(string distinguishedName, ICollection<string> rangeofindexedobjects)
        {
            //search request with parameters
            var myRequest = new MyRequest
            {
                MyPageResultRequestControl = new PageResultRequestControl(), MySearchRequest = new SearchRequest
                {
                    DistinguishedName = distinguishedName
                }
            };

            // Users need objectCategory=person and objectClass=user, while groups need
            // objectClass=Group. The user form is closed here and reopened below when more terms
            // follow.
            string filterString;
            if (userOrGroup == UserOrGroup.User)
            {
                filterString = "(&(objectCategory=person)(objectClass=user)";
                filterString += ")";
            }
            else
            {
                filterString = "(objectClass=Group)";
            }

            myRequest.MySearchRequest.Scope = SearchScope.Subtree;
            myRequest.MyPageResultRequestControl = new PageResultRequestControl(pagesize);
            // Defaults of 1000 entries and one minute apply unless the filter sets a time limit or
            // a positive NumberLimit.
            myRequest.MySearchRequest.SizeLimit = 1000;
            myRequest.MySearchRequest.TimeLimit = new TimeSpan(0, 1, 0);
            if (filter != null)
            {
                myRequest.MySearchRequest.Scope = SearchScope.Subtree;
                // TimeSpan.Zero means no time limit was given, so the one-minute default stays.
                if (filter.SpecialParametersFromAdFilter.TimeLimit != TimeSpan.Zero)
                {
                    myRequest.MySearchRequest.TimeLimit = filter.SpecialParametersFromAdFilter.TimeLimit;
                }

                // The size limit is one above NumberLimit, and the page size shrinks to it when
                // smaller: NumberLimit 9 gives SizeLimit 10, so a 1000 page size drops to 10.
                if (filter.NumberLimit > 0)
                {
                    myRequest.MySearchRequest.SizeLimit = filter.NumberLimit + 1;
                    if (myRequest.MySearchRequest.SizeLimit < pagesize)
                    {
                        pagesize = myRequest.MySearchRequest.SizeLimit;
                    }

                    // The paging control is recreated after pagesize changes. It must be the
                    // instance added to Controls below, since GetReturnProperties writes cookies
                    // to the one held in MyPageResultRequestControl.
                    myRequest.MyPageResultRequestControl = new PageResultRequestControl(pagesize);
                }
            }

            myRequest.MySearchRequest.Controls.Add(myRequest.MyPageResultRequestControl);

            ///to resolve also foreign SIDs
            SearchOptionsControl searchOptionsControl;
            // IsWithoutSubDomains selects DomainScope; otherwise PhantomRoot is sent.
            if (filter != null && filter.SpecialParametersFromAdFilter.IsWithoutSubDomains)
            {
                searchOptionsControl = new SearchOptionsControl(SearchOption.DomainScope);
            }
            else
            {
                searchOptionsControl = new SearchOptionsControl(SearchOption.PhantomRoot);
            }

            myRequest.MySearchRequest.Controls.Add(searchOptionsControl);

            //server sorting only valid for one sorting key
            if (filter?.SpecialParametersFromAdFilter.Sortproperties != null && filter.SpecialParametersFromAdFilter.Sortproperties.Count == 1)
            {
                // Only the first pair is used, because every path through the loop body ends in a
                // break.
                foreach (var pair in filter.SpecialParametersFromAdFilter.Sortproperties)
                {
                    if (userOrGroup == UserOrGroup.User)
                    {
                        // These user keys are not directory attributes here, so no sort control is
                        // added for them and this code does not sort on them.
                        if (pair.Key.Equals("Enabled") || pair.Key.Equals("PasswordNeverExpires") || pair.Key.Equals("UserCannotChangePassword"))
                        {
                            break;
                        }

                        // The boolean is SortRequestControl's reverse-order flag, true only for
                        // Descending.
                        var sortrequest = new SortRequestControl(pair.Key, pair.Value == System.DirectoryServices.SortDirection.Descending);
                        myRequest.MySearchRequest.Controls.Add(sortrequest);
                    }
                    else
                    {
                        var sortrequest = new SortRequestControl(pair.Key, pair.Value == System.DirectoryServices.SortDirection.Descending);
                        myRequest.MySearchRequest.Controls.Add(sortrequest);
                    }

                    break;
                }
            }

            // Joins the terms with no separator, e.g. (sAMAccountName=a)(sAMAccountName=b).
            var sb = new StringBuilder();
            var count = 0;
            if (rangeofindexedobjects != null && rangeofindexedobjects.Count > 0)
            {
                foreach (var cond in rangeofindexedobjects)
                {
                    sb.Append(cond);
                    count++;
                }
            }

            // With terms or a custom expression, the base filter is wrapped in an AND. For users
            // the closing parenthesis is removed and added back at the end; for groups (& is
            // prefixed. Two logon names a and b give
            // (&(objectCategory=person)(objectClass=user)(|(sAMAccountName=a)(sAMAccountName=b))).
            if (count > 0 || filter?.LdapFilterExpression != null)
            {
                if (userOrGroup == UserOrGroup.User)
                {
                    myRequest.MySearchRequest.Filter = filterString.Remove(filterString.Length - 1);
                }
                else
                {
                    myRequest.MySearchRequest.Filter = "(&" + filterString;
                }

                // FilterString is appended as is, so it must already be a complete parenthesised
                // term.
                if (filter?.LdapFilterExpression != null)
                {
                    myRequest.MySearchRequest.Filter += filter.LdapFilterExpression.FilterString;
                }

                // One term is appended bare; two or more are wrapped in (| ) so any of them
                // matches.
                if (count > 1)
                {
                    myRequest.MySearchRequest.Filter += "(|" + sb + ")";
                }
                else
                {
                    myRequest.MySearchRequest.Filter += sb.ToString();
                }

                myRequest.MySearchRequest.Filter += ")";
            }
            else
            {
                // With no terms and no expression, every user or every group under the search base
                // matches.
                myRequest.MySearchRequest.Filter = filterString;
            }

            // Caller attributes replace the defaults completely; a default list is used only when
            // none were given.
            if (attributesToLoad != null && attributesToLoad.Count > 0)
            {
                foreach (var attr in attributesToLoad)
                {
                    myRequest.MySearchRequest.Attributes.Add(attr);
                }
            }
            else
            {
                if (userOrGroup == UserOrGroup.User)
                {
                    foreach (var attrib in adUserProperties)
                    {
                        myRequest.MySearchRequest.Attributes.Add(attrib);
                    }
                }
                else
                {
                    foreach (var attrib in adGroupProperties)
                    {
                        myRequest.MySearchRequest.Attributes.Add(attrib);
                    }
                }
            }

            return myRequest;
        }

        /// <summary>
        /// Sends the request page by page, following cookies. In entry mode it converts entries
        /// into AdUser or AdGroup objects; in count mode it only adds up sizes. Either way the
        /// count ends in responsestep.Total.
        /// </summary>
        private void GetReturnProperties(LdapConnection connection, MyRequest myRequest, ResponseAdUsersOrGroups responsestep)
        {
            // Running count of entries taken or counted; stillin becomes false once NumberLimit
            // plus one entries were taken.
            var totalrecords = new[] { 0 };
            var stillin = true;

            ///all records will be collected
            while (true)
            {
                var results = (SearchResponse)connection.SendRequest(myRequest.MySearchRequest);
                PageResultResponseControl pageResponse = null;
                // A response with no controls carries no paging cookie, so the loop ends here.
                if (results != null && results.Controls.Length == 0)
                {
                    break;
                }

                if (results != null)
                {
                    // Only the first paging response control is kept.
                    foreach (var pageResultResponseControl in results.Controls.OfType<PageResultResponseControl>())
                    {
                        pageResponse = pageResultResponseControl;
                        break;
                    }

                    //  only needed with standard search without paging!
                    if (filter != null && filter.SubjectType.Equals(SubjectType.Attribute))
                    {
                        foreach (SearchResultEntry result in results.Entries)
                        {
                            // Entries are taken while the count is below NumberLimit plus one.
                            // With NumberLimit 1, the first two entries raise the count to 1 and 2
                            // and are added, and the third finds 2 >= 2 and also ends paging. With
                            // a NumberLimit of 0 (no limit) or below, every entry is added and
                            // counted.
                            if (filter != null && (filter.NumberLimit <= 0 || totalrecords[0] < filter.NumberLimit + 1))
                            {
                                totalrecords[0]++;
                            }
                            else if (filter != null && filter.NumberLimit > 0 && totalrecords[0] >= filter.NumberLimit + 1)
                            {
                                stillin = false;
                                break;
                            }

                            if (userOrGroup == UserOrGroup.User)
                            {
                                responsestep.AdUsersProperties.Objects.Add(AdUser.GetAdUser(result));
                            }
                            else
                            {
                                responsestep.AdGroupsProperties.Objects.Add(GetReturnPropertiesAdGroup(result));
                            }
                        }
                    }
                    else if (pageResponse != null && pageResponse.Cookie.Length == 0)
                    {
                        totalrecords[0] += results.Entries.Count;
                    }
                    else if (pageResponse != null)
                    {
                        // Earlier pages add the page size rather than their entry count: pages of
                        // 1000, 1000 and 400 with the last cookie empty give 1000 + 1000 + 400 =
                        // 2400.
                        totalrecords[0] += pagesize;
                    }
                }

                // Stops on a missing paging control, an empty cookie or a reached limit.
                if (pageResponse == null || pageResponse.Cookie.Length == 0 || !stillin)
                {
                    break;
                }

                // Writing the cookie to the same control object already in the request's Controls
                // makes the next SendRequest return the following page.
                myRequest.MyPageResultRequestControl.Cookie = pageResponse.Cookie;
            }

            responsestep.Total = totalrecords[0];
        }

        /// <summary>
        ///     Gets the AD group.
        /// </summary>
        /// <param name="result">The result.</param>
        private AdGroup GetReturnPropertiesAdGroup(SearchResultEntry result)
        {
            var adgroup = new AdGroup();
            // Requested attributes take precedence over the default group list, matching what
            // SetSearchFilter asked the server for.
            if (attributesToLoad != null && attributesToLoad.Count > 0)
            {
                adgroup.SetPropertiesSearchResultEntry(attributesToLoad, result);
            }
            else
            {
                adgroup.SetPropertiesSearchResultEntry(adGroupProperties, result);
            }

            return adgroup;
        }

        /// <summary>
        ///     Escapes a value for use in an LDAP search filter (RFC 4515).
        /// </summary>
        /// <param name="value">The value.</param>
        private static string EscapeLdapFilterValue(string value)
        {
            // Null passes through, and string concatenation then yields an empty value such as
            // (name=).
            if (value == null)
            {
                return null;
            }

            // Backslash, asterisk, parentheses and NUL become a backslash plus two hex digits, and
            // other characters are copied, so a*(b) becomes a\2a\28b\29.
            var sb = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\':
                        sb.Append("\\5c");
                        break;
                    case '*':
                        sb.Append("\\2a");
                        break;
                    case '(':
                        sb.Append("\\28");
                        break;
                    case ')':
                        sb.Append("\\29");
                        break;
                    case '\0':
                        sb.Append("\\00");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }

            return sb.ToString();
        }

        #endregion #region settings
        #endregion #private

        #region members
        private readonly List<string> adUserProperties;

        private readonly List<string> adGroupProperties;
        private int pagesize;
        /// <summary>
        /// Set per call by GetAdUsersOrGroupsObjects and read by SetSearchFilter,
        /// GetReturnProperties and GetReturnPropertiesAdGroup.
        /// </summary>
        private AdFilter filter;
        /// <summary>
        /// Requested attributes of the current call. An empty list selects the default lists in
        /// SetSearchFilter and GetReturnPropertiesAdGroup.
        /// </summary>
        private List<string> attributesToLoad;
        /// <summary>
        /// Fixed at construction; it picks the base filter, term attributes, default attributes and
        /// result list.
        /// </summary>
        private readonly UserOrGroup userOrGroup;

        #endregion #region members
    }

    #region declarations

    /// <summary>
    /// my class
    /// </summary>
    internal class MyRequest
    {
        /// <summary>
        /// Keeps the search request together with the paging control added to its Controls, so the
        /// cookie can be updated between pages without searching the collection.
        /// </summary>
        public SearchRequest MySearchRequest { get; set; }
        public PageResultRequestControl MyPageResultRequestControl { get; set; }
    }

    #endregion #region declarations
}
