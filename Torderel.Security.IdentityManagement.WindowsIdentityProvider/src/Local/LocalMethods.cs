/*
 * Creates, changes and deletes local users of this machine.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Local
{
    internal static class LocalMethods
    {
        /// <summary>
        /// Creates the user with its password and adds it to the groups.
        /// </summary>
        internal static LocalUser CreateLocalUser(LocalUser localUser, List<LocalGroup> localGroups)
        {
            // Only the SID is filled in, so UpdateLocalUser does not set the password again and
            // only joins the groups.
            var createdUser = new LocalUser();
            using (var computer = LocalDirectory.GetComputer())
            using (var entry = computer.Children.Add(localUser.Name, "user"))
            {
                // The password is set on the new, uncommitted entry. CommitChanges then stores the
                // account, and RefreshCache reloads the entry's values so GetSid can read the
                // objectSid of the stored account.
                entry.Invoke("SetPassword", localUser.Password);
                entry.CommitChanges();
                entry.RefreshCache();
                createdUser.Sid = LocalDirectory.GetSid(entry);
            }

            // Each group must carry its Sid. It is passed as text and parsed back to a
            // SecurityIdentifier for each group in UpdateLocalUser.
            return UpdateLocalUser(createdUser, localGroups.Select(group => group.Sid.ToString()).ToList(), new List<string>());
        }

        /// <summary>
        /// Sets the password when one is given and changes the group memberships; answers the user as stored.
        /// </summary>
        internal static LocalUser UpdateLocalUser(LocalUser localUser, List<string> groupSidsToAdd, List<string> groupSidsToDel)
        {
            string path;
            // FindOne uses Single, so it throws when no user, or more than one, has the SID.
            using (var entry = LocalDirectory.FindOne("User", localUser.Sid))
            {
                if (!string.IsNullOrEmpty(localUser.Password))
                {
                    entry.Invoke("SetPassword", localUser.Password);
                    entry.CommitChanges();
                }

                // The ADsPath is kept past the entry's disposal, because the groups' Add and
                // Remove take the user by path.
                path = entry.Path;
            }

            foreach (var sid in groupSidsToAdd)
            {
                using (var group = LocalDirectory.FindOne("Group", new SecurityIdentifier(sid)))
                {
                    group.Invoke("Add", path);
                }
            }

            // Removals run after additions, so a SID that appears in both lists ends with the user
            // not a member of that group.
            foreach (var sid in groupSidsToDel)
            {
                using (var group = LocalDirectory.FindOne("Group", new SecurityIdentifier(sid)))
                {
                    group.Invoke("Remove", path);
                }
            }

            // The user is read back with all attributes, so the answer holds the SID, name and
            // groups but never the password.
            return GetLocalUserObjects.GetLocalUsers(LocalDirectory.GetFilter(new SingleKeyAttribute { Sid = localUser.Sid }), LocalUser.Attributes.All.GetAttributeList()).LocalUsersProperties.Objects[0];
        }

        internal static void DeleteLocalUser(LocalUser localUser)
        {
            using (var computer = LocalDirectory.GetComputer())
            using (var entry = LocalDirectory.FindOne("User", localUser.Sid))
            {
                computer.Children.Remove(entry);
            }
        }
    }
}
