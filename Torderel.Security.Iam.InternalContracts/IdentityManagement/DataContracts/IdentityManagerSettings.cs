/*
 * The identity management's settings on the IAM server.
 */
namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class IdentityManagerSettings
    {
        /// <summary>
        /// The version of the rescue (emergency) program last created; null when there is none.
        /// </summary>
        public string EmergencyVersion { get; set; }
    }
}
