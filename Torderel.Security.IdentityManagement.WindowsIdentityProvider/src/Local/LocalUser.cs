/*
 * Holds a local user account of this machine, read from its WinNT entry as far as the caller asks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security.Principal;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Local
{
    public class LocalUser
    {
        private readonly List<LocalGroup> groups = new List<LocalGroup>();

        /// <summary>
        /// The account values to read.
        /// </summary>
        [Flags]
        public enum Attributes
        {
            [StringValue("SID")] Sid = 0x1,
            [StringValue("Name")] Name = 0x2,
            [StringValue("Groups")] Groups = 0x4,
            All = 0x7fffffff
        }

        public LocalUser()
        {
        }

        internal LocalUser(DirectoryEntry entry, List<string> attributesToLoad)
        {
            if (attributesToLoad.Contains("SID"))
            {
                Sid = LocalDirectory.GetSid(entry);
            }

            if (attributesToLoad.Contains("Name"))
            {
                Name = entry.Name;
            }

            if (attributesToLoad.Contains("Groups"))
            {
                foreach (var group in (IEnumerable)entry.Invoke("Groups"))
                {
                    using (var groupEntry = new DirectoryEntry(group))
                    {
                        groups.Add(new LocalGroup(groupEntry, attributesToLoad));
                    }
                }
            }
        }

        /// <summary>
        /// The account name (logon name without the machine).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The password to set; never read back.
        /// </summary>
        public string Password { get; set; }

        public SecurityIdentifier Sid { get; internal set; }

        /// <summary>
        /// The local groups of the user; for a new user, the groups to join.
        /// </summary>
        public List<LocalGroup> GetGroups()
        {
            return groups;
        }
    }
}
