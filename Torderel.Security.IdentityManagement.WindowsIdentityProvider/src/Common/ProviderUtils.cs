/*
 * Converts directory values to their text or binary forms and back.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common
{
    internal static class ProviderUtils
    {
        /// <summary>
        /// The DNS domain name as a DN, e.g. example.com becomes DC=example,DC=com.
        /// </summary>
        internal static string GetAdDistinguishedName(string domainDnsName)
        {
            return string.Join(",", domainDnsName.Split('.').Select(part => "DC=" + part));
        }

        /// <summary>
        /// Escapes the slash, the separator of ADSI paths, so that a DN can follow LDAP://server/.
        /// </summary>
        internal static string EscapeDistinguishedName(string distinguishedName)
        {
            return distinguishedName.Replace("/", @"\/");
        }

        /// <summary>
        /// The binary SID of the user's primary group: the user's domain SID with the group's RID as last sub-authority.
        /// </summary>
        internal static byte[] CreatePrimaryGroupSid(byte[] userSidBinary, int primaryGroupId)
        {
            var groupSid = (byte[])userSidBinary.Clone();
            BitConverter.GetBytes(primaryGroupId).CopyTo(groupSid, groupSid.Length - 4);
            return groupSid;
        }

        /// <summary>
        /// Reads an ADSI IADsLargeInteger (high and low 32 bits) as one 64-bit value.
        /// </summary>
        internal static long ConvertLargeIntegerToInt64(object largeInteger)
        {
            var type = largeInteger.GetType();
            var high = (int)type.InvokeMember("HighPart", BindingFlags.GetProperty, null, largeInteger, null);
            var low = (int)type.InvokeMember("LowPart", BindingFlags.GetProperty, null, largeInteger, null);
            return ((long)high << 32) | (uint)low;
        }

        /// <summary>
        /// Bytes as an LDAP filter value, each as backslash and two hex digits.
        /// </summary>
        internal static string GetStringWithSlashFromBytes(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => @"\" + b.ToString("x2")));
        }
    }
}
