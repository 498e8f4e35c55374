/*
 * Helpers of the identity management's views: the rows of an enumeration's values for a choice, the
 * elevation mode of a work item, and the groups of the directory as base identities of the
 * Windows-network provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Linq;
using Torderel.Framework.ResourceDataModel;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter;

namespace Torderel.Security.IdentityManagement.Presentation
{
    internal static class InternalStaticMethods
    {
        /// <summary>
        /// One row (Value, Text) per allowed value of the enumeration; the text is the resource
        /// "Type.Value" (e.g. NukoRightsLogic.Legacy).
        /// </summary>
        internal static DataTable GetDataTableFromEnum(Type enumType, IResourceDataManager resourceDataManager, List<string> allowedNames)
        {
            var table = new DataTable(enumType.Name);
            table.Columns.Add("Value", enumType);
            table.Columns.Add("Text");
            foreach (var name in allowedNames)
            {
                table.Rows.Add(Enum.Parse(enumType, name), resourceDataManager.GetString(enumType.Name + "." + name));
            }
            return table;
        }

        /// <summary>
        /// Whether the work item or one of its parents works in elevation mode (StateKeys.ElevateMode).
        /// </summary>
        internal static bool IsUserInElevationMode(WorkItem workItem)
        {
            for (; workItem != null; workItem = workItem.Parent)
            {
                if (workItem.State[StateKeys.ElevateMode] as bool? == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The directory's groups, or the one with the logon name: logon name (sAMAccountName), name,
        /// description and distinguished name.
        /// </summary>
        internal static List<BaseIdentity> GetAdGroups(IdentityProviderInfo providerInfo, string logOnName)
        {
            var credential = Utils.DirectoryCredential;
            var filter = "(&(objectCategory=group)" + (logOnName == null ? string.Empty : new LdapFilterExpression(AdUser.Attributes.SamAccountName, logOnName).FilterString) + ")";
            using (var root = new DirectoryEntry("LDAP://" + credential.Domain, credential.UserName, credential.Password))
            using (var searcher = new DirectorySearcher(root, filter, new[] { "sAMAccountName", "name", "description", "distinguishedName" }))
            {
                return searcher.FindAll().Cast<SearchResult>().Select(result =>
                {
                    var group = new BaseIdentity { IamLogOnName = Value(result, "sAMAccountName"), ProviderIdentifier = providerInfo?.ProviderIdentifier, ProviderInfo = providerInfo };
                    Array.ForEach(new[] { "name", "description", "distinguishedName" }, name => group.SetAttribute(providerInfo, name, Value(result, name)));
                    return group;
                }).ToList();
            }
        }

        private static string Value(SearchResult result, string name)
        {
            return result.Properties[name] == null || result.Properties[name].Count == 0 ? null : (string)result.Properties[name][0];
        }
    }
}
