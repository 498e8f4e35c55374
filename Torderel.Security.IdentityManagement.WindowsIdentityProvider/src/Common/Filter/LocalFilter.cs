/*
 * Says which local accounts a query asks for. An empty filter takes every account; otherwise an
 * account is taken when its MACHINE\name or its SID is listed.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter
{
    public class LocalFilter
    {
        public List<string> LogonNames { get; } = new List<string>();

        public List<SecurityIdentifier> ObjectSids { get; } = new List<SecurityIdentifier>();

        internal bool IsMatch(string name, SecurityIdentifier sid)
        {
            return (LogonNames.Count == 0 && ObjectSids.Count == 0)
                || LogonNames.Exists(logonName => string.Equals(logonName, Environment.MachineName + @"\" + name, StringComparison.OrdinalIgnoreCase))
                || ObjectSids.Contains(sid);
        }
    }
}
