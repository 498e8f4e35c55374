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
        BusinessPartnerIdDoesNotMatch,
        /// <summary>
        /// 6
        /// If the registration service answers 304 (Not Modified), e.g. for an employee registered again.
        /// </summary>
        BadRequest,
        /// <summary>
        /// 7
        /// If the registration service refuses the call (403), e.g. for another office's tenant.
        /// </summary>
        Forbidden,
        Success = Successful,
        ServiceFailure = Unknown,
        OfficeEmployeeNotFound = NoRzIdFound,
        InvalidGpNrInNumis = BusinessPartnerIdDoesNotMatch
    }
}
