/*
 * Reaches the local users and groups of this Windows machine through the WinNT provider of
 * System.DirectoryServices, and builds the filter for one key.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Local
{
    internal static class LocalDirectory
    {
        /// <summary>
        /// The machine's computer object; its children are the local accounts.
        /// </summary>
        internal static DirectoryEntry GetComputer()
        {
            return new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");
        }

        /// <summary>
        /// The accounts of the schema class (User or Group) that the filter (null: all) takes.
        /// </summary>
        internal static List<DirectoryEntry> Find(string schemaClassName, LocalFilter filter)
        {
            using (var computer = GetComputer())
            {
                computer.Children.SchemaFilter.Add(schemaClassName);
                return computer.Children.Cast<DirectoryEntry>().Where(entry => (filter ?? new LocalFilter()).IsMatch(entry.Name, GetSid(entry))).ToList();
            }
        }

        internal static DirectoryEntry FindOne(string schemaClassName, SecurityIdentifier sid)
        {
            var filter = new LocalFilter();
            filter.ObjectSids.Add(sid);
            return Find(schemaClassName, filter).Single();
        }

        /// <summary>
        /// A filter for one key: its SID, else its logon name on this machine.
        /// </summary>
        internal static LocalFilter GetFilter(SingleKeyAttribute keys)
        {
            var filter = new LocalFilter();
            if (keys.Sid != null)
            {
                filter.ObjectSids.Add(keys.Sid);
            }
            else if (keys.Logonname.Contains(@"\"))
            {
                // A qualified name (MACHINE\name) is taken as it is, as WindowsIdentityProvider does.
                filter.LogonNames.Add(keys.Logonname);
            }
            else
            {
                filter.LogonNames.Add(Environment.MachineName + @"\" + keys.Logonname);
            }

            return filter;
        }

        internal static SecurityIdentifier GetSid(DirectoryEntry entry)
        {
            return new SecurityIdentifier((byte[])entry.Properties["objectSid"].Value, 0);
        }
    }
}
