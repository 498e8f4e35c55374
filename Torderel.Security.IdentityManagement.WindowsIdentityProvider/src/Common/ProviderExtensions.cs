/*
 * Extension methods of the provider: credential parts (a null credential means the current user
 * in the current domain), Exchange names from directory values, values of search results, and the
 * attribute names behind attribute flags.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common
{
    internal static class ProviderExtensions
    {
        /// <summary>
        /// The credential's domain (the server part of LDAP paths), else the current domain.
        /// </summary>
        internal static string GetDomainName(this NetworkCredential networkCredential)
        {
            return string.IsNullOrEmpty(networkCredential?.Domain) ? Domain.GetCurrentDomain().Name : networkCredential.Domain;
        }

        /// <summary>
        /// The credential's user name; null binds as the current user.
        /// </summary>
        internal static string GetUserName(this NetworkCredential networkCredential)
        {
            return string.IsNullOrEmpty(networkCredential?.UserName) ? null : networkCredential.UserName;
        }

        internal static string GetPassword(this NetworkCredential networkCredential)
        {
            return string.IsNullOrEmpty(networkCredential?.Password) ? null : networkCredential.Password;
        }

        /// <summary>
        /// The server name, the last part of msExchHomeServerName (…/cn=Servers/cn=EX01 gives EX01).
        /// </summary>
        internal static string GetAdExchServerName(this string msExchHomeServerName)
        {
            return msExchHomeServerName.Substring(msExchHomeServerName.LastIndexOf('=') + 1);
        }

        /// <summary>
        /// The database name, the value of the first RDN of homeMDB (CN=DB01,CN=Databases,… gives DB01).
        /// </summary>
        internal static string GetAdExchDbName(this string homeMdb)
        {
            var rdn = homeMdb.Split(',')[0];
            return rdn.Substring(rdn.IndexOf('=') + 1);
        }

        /// <summary>
        /// The objectSid of the result, null when it was not loaded. Mono's System.DirectoryServices
        /// gives binary values as text (the bytes read as UTF-8).
        /// </summary>
        internal static SecurityIdentifier GetSecurityIdentifier(this SearchResult searchResult)
        {
            var values = searchResult.Properties["objectSid"];
            return values == null || values.Count == 0 ? null
                : new SecurityIdentifier(values[0] as byte[] ?? Encoding.UTF8.GetBytes((string)values[0]), 0);
        }

        /// <summary>
        /// The DN of the parent: the result's distinguishedName without its first RDN.
        /// </summary>
        internal static string GetParentPath(this SearchResult searchResult)
        {
            return new Regex(@"(?<!\\),").Split((string)searchResult.Properties["distinguishedName"][0], 2)[1];
        }

        /// <summary>
        /// The directory attribute names of the set flags, from their StringValue; flags without one are skipped.
        /// </summary>
        internal static List<string> GetAttributeList(this Enum attributes)
        {
            return attributes.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => attributes.HasFlag((Enum)field.GetValue(null)))
                .Select(field => field.GetCustomAttribute<StringValueAttribute>()?.Value)
                .Where(name => name != null).Distinct().ToList();
        }
    }
}
