/*
 * Status codes that RegisterEmployee leaves in RegisterEmployeeResult; ordinals run from zero in
 * declaration order, so reordering renumbers them.
 */
namespace Torderel.Security.Registration.Contract
{
    public enum EmployeeResult
    {
        Successful,
        Unknown,
        NoAccountFound,
        NoLinkFound,
        NoRzIdFound,
        /// <summary>
        /// 5
        /// If the business partner ID does not match the current law office partner ID.
        /// </summary>
        BusinessPartnerIdDoesNotMatch
    }
}
