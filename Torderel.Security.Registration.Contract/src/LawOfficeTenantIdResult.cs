/*
 * Status of the last tenant lookup: only success or an unspecified failure.
 */
namespace Torderel.Security.Registration.Contract
{
    public enum LawOfficeTenantIdResult
    {
        Successful,
        Unknown,
        Success = Successful,
        ServiceFailure = Unknown
    }
}
