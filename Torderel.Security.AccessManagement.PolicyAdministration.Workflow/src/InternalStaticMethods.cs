/*
 * Helpers used within this assembly.
 */
using System.Linq;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.ConfigDB;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
    internal static class InternalStaticMethods
    {
        /// <summary>
        /// The key of the role's identifier in the data of the active object "TorderelRole".
        /// </summary>
        internal const string TorderelRoleIdentifierKey = "TorderelRoleIdentifier";

        /// <summary>
        /// The identifier of the role that is the context's active object "TorderelRole"; "Empty" when no role is selected.
        /// </summary>
        internal static string GetIdentifierOfSelectedTorderelRole(IContext context)
        {
            string identifier = null;
            context.GetActiveObjects().FirstOrDefault(activeObject => activeObject.Key == "TorderelRole")?.Data.TryGetValue(TorderelRoleIdentifierKey, out identifier);
            return identifier ?? "Empty";
        }

        /// <summary>
        /// The IAM data directory chosen for this computer (component B0000376); empty when none is.
        /// </summary>
        internal static string GetStatusBarDataPath(IConfigDB configDb)
        {
            return configDb.GetComponent("B0000376").GetDataCategory("DATA").InstallDirectory ?? string.Empty;
        }
    }
}
