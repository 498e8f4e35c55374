/*
 * Status codes that RegisterLawOffice leaves in RegisterLawOfficeResult. They are numbered by
 * position from zero, as the summaries state, so inserting or reordering members changes every
 * later number that callers may store or compare.
 */
namespace Torderel.Security.Registration.Contract
{
    /// <summary>
    /// Apart from Successful and Unknown, each value names why registration stopped: a missing
    /// smart card link, missing rights, a missing person, partner or master data, or an existing
    /// tenant.
    /// </summary>
    public enum LawOfficeResult
    {
        /// <summary>
        /// 0
        /// </summary>
        Successful,
        /// <summary>
        /// 1
        /// </summary>
        Unknown,
        /// <summary>
        /// 2
        /// If the SmartCard does not provide information about the under- or overlying Inet3 account.
        /// </summary>
        SmartCardNotLinked,
        /// <summary>
        /// 3
        /// If the current user contained in the provided authentication information does not provide the
        /// permissions necessary for the requested operation.
        /// </summary>
        InsufficientRights,
        /// <summary>
        /// 4
        /// If a not existing or invalid person ID was requested.
        /// </summary>
        NoPersonIdFound,
        /// <summary>
        /// 5
        /// If a not existing or invalid business partner number (RZ ID) was requested.
        /// </summary>
        NoBusinessPartnerIdFound,
        /// <summary>
        /// 6
        /// If no master data for the owner of the inserted SmartCard are saved in the database.
        /// </summary>
        NoMasterDataFound,
        /// <summary>
        /// 7
        /// If there is already an office for this user.
        /// </summary>
        TenantExists,
        /// <summary>
        /// 8
        /// If the registration service answers 304 (Not Modified), e.g. for an office registered again.
        /// </summary>
        PwpSuspended,
        Success = Successful,
        ServiceFailure = Unknown,
        NoCallRightForRegisterLawOffice = InsufficientRights,
        OfficeEmployeeNotFound = NoPersonIdFound,
        InvalidGpNrInNumis = NoBusinessPartnerIdFound,
        NoOfficeMasterInNumis = NoMasterDataFound,
        MultipleLawOfficeForOfficeEmployee = TenantExists
    }
}
