/*
 * The identity management's settings on the IAM server.
 */
namespace Torderel.Security.IdentityManagement.DataContracts
{
    public partial class IdentityManagerSettings
    {
        /// <summary>
        /// The version of the rescue (emergency) program last created; null when there is none.
        /// </summary>
        public string EmergencyVersion { get; set; }

        /// <summary>
        /// Whether Windows accounts are managed through the new Windows identity provider.
        /// </summary>
        public bool NewWindowsProvider { get; set; }
    }
}
