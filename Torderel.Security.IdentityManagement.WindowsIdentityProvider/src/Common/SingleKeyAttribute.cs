/*
 * Holds the one key (GUID, SID or logon name) that names a user or group; the first one set wins
 * in that order.
 */
using System;
using System.Security.Principal;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common
{
    public class SingleKeyAttribute
    {
        public SecurityIdentifier Sid { get; set; }

        public Guid Guid { get; set; }

        public string Logonname { get; set; }
    }
}
