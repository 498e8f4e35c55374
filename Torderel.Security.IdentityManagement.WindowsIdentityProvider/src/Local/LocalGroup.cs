/*
 * Holds a local group of this machine (SID and name), read from its WinNT entry as far as the
 * caller asks.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security.Principal;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Local
{
    public class LocalGroup
    {
        /// <summary>
        /// The group values to read.
        /// </summary>
        [Flags]
        public enum Attributes
        {
            [StringValue("SID")] Sid = 0x1,
            [StringValue("Name")] Name = 0x2,
            All = 0x7fffffff
        }

        public LocalGroup()
        {
        }

        internal LocalGroup(DirectoryEntry entry, List<string> attributesToLoad)
        {
            if (attributesToLoad.Contains("SID"))
            {
                Sid = LocalDirectory.GetSid(entry);
            }

            if (attributesToLoad.Contains("Name"))
            {
                Name = entry.Name;
            }
        }

        public string Name { get; set; }

        public SecurityIdentifier Sid { get; internal set; }
    }
}
