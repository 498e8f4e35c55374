/*
 * How completely the IAM server fills the identities it returns.
 */
namespace Torderel.Security.IdentityManagement.DataContracts.Enumerations
{
    public enum FillMode
    {
        /// <summary>
        /// With all base identities.
        /// </summary>
        Full
    }
}
