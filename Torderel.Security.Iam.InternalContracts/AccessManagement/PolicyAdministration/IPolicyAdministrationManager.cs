/*
 * The rights administration's business logic: the policy overview its pages show (subjects,
 * resources, the subjects' rights and who is online), cached until the caches are cleared, and the
 * rights converter that repairs a resource's invalid right version.
 */
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.AccessManagement.PolicyAdministration.Data;

namespace Torderel.Security.AccessManagement.PolicyAdministration
{
    public interface IPolicyAdministrationManager
    {
        PolicyOverview GetPolicyOverview();

        void ClearCaches();

        OperationResult RepairInvalidRight(string resourceId);
    }
}
