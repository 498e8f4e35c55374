using System.Collections.Generic;
using System.DirectoryServices;
using System.Net;
using System.Security.Principal;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider
{
    /// <summary>
    /// Ad Identity Provider
    /// </summary>
    public interface IAdIdentityProvider : IExchangeIdentityProvider
    {
        /// <summary>
        /// Get Ad Groups with parameters
        /// </summary>
        /// <param name="filter"><see cref="AdFilter"/>filter GetAdGroups with this filter</param>
        /// <param name="inAttributesToLoad"><see cref="AdGroup.Attributes"/>sum up Attributes to load</param>
        /// <param name="distinguishedName">search in this ldap container</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="ResponseObjects{T}"/>response with list of <see cref="AdGroup"/></returns>
        ResponseObjects<AdGroup> GetAdGroups(AdFilter filter = null, AdGroup.Attributes inAttributesToLoad = AdGroup.Attributes.None, string distinguishedName = null, NetworkCredential networkCredential = null);

        /// <summary>
        /// Get Ad Users.
        /// </summary>
        /// <param name="filterExpression"><see cref="LdapFilterExpression"/>ldap filter expression to find users</param>
        /// <param name="responseObjectsLimit">max count of user in the list</param>
        /// <param name="excludedSids">don't add those users sid to the list</param>
        /// <param name="inAttributesToLoad">sum up attributes to load <see cref="AdUser.Attributes"/></param>
        /// <param name="distinguishedNamesWithSearchScope">search in this ldap path</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns>List of ad user</returns>
        ResponseObjects<AdUser> GetAdUsers(LdapFilterExpression filterExpression, int responseObjectsLimit, IList<SecurityIdentifier> excludedSids, AdUser.Attributes inAttributesToLoad, IDictionary<string, SearchScope> distinguishedNamesWithSearchScope, NetworkCredential networkCredential);
        
        /// <summary>
        /// Get a list of nested groups of the ad user of type <see cref="AdGroup"/>
        /// </summary>
        /// <param name="sid">get ad user by this sid</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdUser"/></returns>
        AdUser GetNestedGroupsOfAdUser(SecurityIdentifier sid, NetworkCredential networkCredential = null);

        /// <summary>
        /// Get nested users and groups of an ad group
        /// </summary>
        /// <param name="sid">get ad group by this sid</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdGroup"/></returns>
        AdGroup GetNestedUsersAndGroupsOfAdGroup(SecurityIdentifier sid, NetworkCredential networkCredential = null);

        /// <summary>
        /// get actual ad user in current context
        /// </summary>
        AdUser GetActualAdUser();

        /// <summary>
        /// Get adUser by security identifier
        /// </summary>
        /// <param name="sid">get ad user by this sid</param>
        /// <param name="inAttributesToLoad">sum up attributes to load</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdUser"/></returns>
        AdUser GetAdUser(SecurityIdentifier sid, AdUser.Attributes inAttributesToLoad = AdUser.Attributes.All, NetworkCredential networkCredential = null);

        /// <summary>
        /// Get ad user by Object-GUID
        /// </summary>
        /// <param name="guid">get ad user by this guid</param>
        /// <param name="inAttributesToLoad">sum up attributes to load</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdUser"/></returns>
        AdUser GetAdUser(System.Guid guid, AdUser.Attributes inAttributesToLoad = AdUser.Attributes.All, NetworkCredential networkCredential = null);

        /// <summary>
        /// Get ad user by login name
        /// </summary>
        /// <param name="logonname">get ad user by this logonname</param>
        /// <param name="inAttributesToLoad">sum up attributes to load</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdUser"/></returns>
        AdUser GetAdUser(string logonname, AdUser.Attributes inAttributesToLoad = AdUser.Attributes.All, NetworkCredential networkCredential = null);

        /// <summary>
        /// check if the ad user is linked to ad group
        /// </summary>
        /// <param name="groupsid">ad group security identifier</param>
        /// <param name="usersid">ad user security identifier</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="bool"/></returns>
        bool IsAdUserMemberOfAdGroup(SecurityIdentifier groupsid, SecurityIdentifier usersid = null, NetworkCredential networkCredential = null);

        /// <summary>
        /// check if the ad user is linked to ad group
        /// </summary>
        /// <param name="groupguid">ad group guid</param>
        /// <param name="userguid">ad user guid</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="bool"/></returns>
        bool IsAdUserMemberOfAdGroup(System.Guid groupguid, System.Guid userguid, NetworkCredential networkCredential = null);

        /// <summary>
        /// Get Ad user count
        /// </summary>
        /// <param name="filter">filter GetAdUsers with this filter</param>
        /// <param name="distinguishedName">search in this ldap container</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="int"/>ad user count</returns>
        int GetAdUsersCount(AdFilter filter = null, string distinguishedName = null, NetworkCredential networkCredential = null);

        /// <summary>
        /// Get Ad group count
        /// </summary>
        /// <param name="filter">filter GetAdGroups with this filter</param>
        /// <param name="distinguishedName">search in this ldap container</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="int"/>ad group count</returns>
        int GetAdGroupsCount(AdFilter filter = null, string distinguishedName = null, NetworkCredential networkCredential = null);

        /// <summary>
        /// Get Ad group
        /// </summary>
        /// <param name="sid">get ad group by this sid</param>
        /// <param name="inAttributesToLoad">sum up attributes to load</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdGroup"/></returns>
        AdGroup GetAdGroup(SecurityIdentifier sid, AdGroup.Attributes inAttributesToLoad = AdGroup.Attributes.All, NetworkCredential networkCredential = null);

        /// <summary>
        /// Get Ad group by AD-GUID
        /// </summary>
        /// <param name="guid">get ad group by this guid</param>
        /// <param name="inAttributesToLoad">sum up attributes to load</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdGroup"/></returns>
        AdGroup GetAdGroup(System.Guid guid, AdGroup.Attributes inAttributesToLoad = AdGroup.Attributes.All, NetworkCredential networkCredential = null);

        /// <summary>
        /// Get Ad Group by login name
        /// </summary>
        /// <param name="logonname">get ad group by this logonname</param>
        /// <param name="inAttributesToLoad">sum up attributes to load</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdGroup"/></returns>
        AdGroup GetAdGroup(string logonname, AdGroup.Attributes inAttributesToLoad = AdGroup.Attributes.All, NetworkCredential networkCredential = null);

        /// <inheritdoc cref="GetDomainPartitions"/> 
        ResponseObjects<string> GetDomainPartitions(NetworkCredential networkCredential = null);

        /// <inheritdoc cref="GetForestDomainList"/> 
        ResponseObjects<DomainProperties> GetForestDomainList(NetworkCredential networkCredential = null);

        /// <inheritdoc cref="GetOrganisationUnits" />
        ResponseObjects<string> GetOrganisationUnits(bool isReferralChasingOptionAll = false, NetworkCredential networkCredential = null);

        /// <inheritdoc cref="GetContainers"/> 
        ResponseObjects<string> GetContainers(NetworkCredential networkCredential = null);

        /// <inheritdoc cref="GetAdPasswordPolicy"/> 
        AdPasswordPolicy GetAdPasswordPolicy(NetworkCredential networkCredential = null);

        /// <inheritdoc cref="IsWtsInForest"/> 
        bool IsWtsInForest(NetworkCredential networkCredential = null);

        /// <summary>
        /// Create ad user without ad groups
        /// </summary>
        /// <param name="adUser"><see cref="AdUser"/>ad object</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdUser"/>ad user</returns>
        AdUser CreateAdUser(AdUser adUser, NetworkCredential networkCredential = null);

        /// <summary>
        /// Update ad user with ad groups
        /// </summary>
        /// <param name="adUser"><see cref="AdUser"/>ad user object</param>
        /// <param name="addInGroups">add this user in list of ad groups</param>
        /// <param name="deleteFromGroups">delete this user in list of ad groups</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdUser"/>ad user</returns>
        AdUser UpdateAdUser(AdUser adUser, List<AdGroup> addInGroups = null, List<AdGroup> deleteFromGroups = null, NetworkCredential networkCredential = null);

        /// <summary>
        /// Delete ad user
        /// </summary>
        /// <param name="usersid">ad user security identifier</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        void DeleteAdUser(SecurityIdentifier usersid, NetworkCredential networkCredential = null);

        /// <summary>
        /// Delete ad user
        /// </summary>
        /// <param name="userguid">ad user guid</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        void DeleteAdUser(System.Guid userguid, NetworkCredential networkCredential = null);

        /// <inheritdoc cref="AddAdUserToAdGroups"/> 
        List<AdGroup> AddAdUserToAdGroups(string userDn, List<AdGroup> groups, NetworkCredential networkCredential = null);

        /// <inheritdoc cref="DeleteAdUserFromAdGroups"/> 
        List<AdGroup> DeleteAdUserFromAdGroups(string userDn, List<AdGroup> groups, NetworkCredential networkCredential = null);
    }
}
