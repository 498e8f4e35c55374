/*
 * Helpers used within this assembly.
 */
using Torderel.ConfigDB;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
    internal static class InternalStaticMethods
    {
        /// <summary>
        /// The IAM data directory chosen for this computer (component B0000376); empty when none is.
        /// </summary>
        internal static string GetStatusBarDataPath(IConfigDB configDb)
        {
            return configDb.GetComponent("B0000376").GetDataCategory("DATA").InstallDirectory ?? string.Empty;
        }
    }
}
