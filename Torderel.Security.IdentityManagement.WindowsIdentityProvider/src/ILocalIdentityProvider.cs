using System.Collections.Generic;
using System.Security.Principal;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Local;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider
{
    /// <summary>
    /// Local Identity Provider
    /// </summary>
    public interface ILocalIdentityProvider
    {
        /// <summary>
        /// Get list of local user
        /// </summary>
        /// <param name="attributesToLoad">sum up attributes to load <see cref="LocalUser.Attributes"/></param>
        /// <param name="filter">filter local users with this filter</param>
        /// <returns><see cref="ResponseObjects{T}"/>list of <see cref="LocalUser"/></returns>
        ResponseObjects<LocalUser> GetLocalUsers(LocalUser.Attributes attributesToLoad = LocalUser.Attributes.All, LocalFilter filter = null);

        /// <summary>
        /// Get number of local user
        /// </summary>
        /// <param name="filter">filter GetLocalUsersCount with this filter</param>
        /// <returns><see cref="int"/>local user count</returns>
        int GetLocalUsersCount(LocalFilter filter = null);

        /// <summary>
        /// Get number of local group
        /// </summary>
        /// <param name="filter">filter GetLocalGroupsCount with this filter</param>
        /// <returns><see cref="int"/>local group count</returns>
        int GetLocalGroupsCount(LocalFilter filter = null);

        /// <summary>
        /// Get local group
        /// </summary>
        /// <param name="sid">get local group by this sid</param>
        /// <param name="attributesToLoad">sum up attributes to load</param>
        /// <returns><see cref="LocalGroup"/></returns>
        LocalGroup GetLocalGroup(SecurityIdentifier sid, LocalGroup.Attributes attributesToLoad = LocalGroup.Attributes.All);

        /// <summary>
        /// Get local group
        /// </summary>
        /// <param name="logonname">get local group by this logonname</param>
        /// <param name="attributesToLoad">sum up attributes to load</param>
        /// <returns><see cref="LocalGroup"/></returns>
        LocalGroup GetLocalGroup(string logonname, LocalGroup.Attributes attributesToLoad = LocalGroup.Attributes.All);

        /// <summary>
        /// Get local user
        /// </summary>
        /// <param name="sid">get local user by this sid</param>
        /// <param name="attributesToLoad">sum up LocalUser Attributes</param>
        /// <returns><see cref="LocalUser"/></returns>
        LocalUser GetLocalUser(SecurityIdentifier sid, LocalUser.Attributes attributesToLoad = LocalUser.Attributes.All);

        /// <summary>
        /// Get local user
        /// </summary>
        /// <param name="logonname">get local user by this logonname</param>
        /// <param name="attributesToLoad">sum up <see cref="LocalUser.Attributes"/></param>
        /// <returns><see cref="LocalUser"/></returns>
        LocalUser GetLocalUser(string logonname, LocalUser.Attributes attributesToLoad = LocalUser.Attributes.All);

        /// <summary>
        /// check if local user is a member of local group
        /// </summary>
        /// <param name="groupsid">local group security identifier</param>
        /// <param name="usersid">local user security identifier</param>
        /// <returns><see cref="bool"/></returns>
        bool IsLocalUserMemberOfLocalGroup(SecurityIdentifier groupsid, SecurityIdentifier usersid = null);

        /// <summary>
        /// check if local user is a member of local group
        /// </summary>
        /// <param name="groupLogonName">local group login name</param>
        /// <param name="userLogonName">local user login name</param>
        /// <returns><see cref="bool"/></returns>
        bool IsLocalUserMemberOfLocalGroup(string groupLogonName, string userLogonName = null);

        /// <summary>
        /// Get all local groups
        /// </summary>
        /// <param name="attributesToLoad">sum up attributes to load</param>
        /// <param name="filter">local filter</param>
        /// <returns><see cref="ResponseObjects{T}"/>list of <see cref="LocalGroup"/></returns>
        ResponseObjects<LocalGroup> GetLocalGroups(LocalGroup.Attributes attributesToLoad = LocalGroup.Attributes.All, LocalFilter filter = null);

        /// <inheritdoc cref="GetLocalPasswordPolicy"/> 
        LocalPasswordPolicy GetLocalPasswordPolicy();

        /// <inheritdoc cref="CreateLocalUser"/> 
        LocalUser CreateLocalUser(LocalUser localUser);

        /// <inheritdoc cref="UpdateLocalUser(LocalUser)"/>
        LocalUser UpdateLocalUser(LocalUser localUser);

        /// <summary>
        /// update local user
        /// </summary>
        /// <param name="localUser"><see cref="LocalUser"/>local user</param>
        /// <param name="localGroupsToAdd">list of local groups to add</param>
        /// <param name="localGroupsToDel">list of local groups to delete</param>
        /// <returns><see cref="LocalUser"/>local user</returns>
        LocalUser UpdateLocalUser(LocalUser localUser, List<LocalGroup> localGroupsToAdd, List<LocalGroup> localGroupsToDel);

        /// <inheritdoc cref="DeleteLocalUser"/> 
        void DeleteLocalUser(LocalUser localUser);
    }
}
