/*
 * The rights administration's business logic: the policy overview its pages show (subjects,
 * resources, the subjects' rights and who is online), cached until the caches are cleared, the
 * changes of a subject's right on a resource and of its restriction values, the rights converter
 * that repairs a resource's invalid right version, and the rescue program's creation.
 */
using System.Collections.Generic;
using System.Data;
using Torderel.Framework.Security.Authorization;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.AccessManagement.PolicyAdministration.Data;

namespace Torderel.Security.AccessManagement.PolicyAdministration
{
    public interface IPolicyAdministrationManager
    {
        PolicyOverview GetPolicyOverview();

        void ClearCaches();

        OperationResult RepairInvalidRight(string resourceId);

        /// <summary>
        /// Fills the table with the restriction values of the role's right (effekt) on the data resource.
        /// </summary>
        void ObValuesDetailsToDataTable(string torderelRoleIdentifier, string resourceUri, string effekt, DataTable obValues);

        /// <summary>
        /// Gives the subject the effect on the resource; a restricted right keeps its restriction values.
        /// </summary>
        void SetRight(string subjectId, string resourceId, Effect effect, bool restricted);

        /// <summary>
        /// Removes the subject's right on the resource if it has the effect.
        /// </summary>
        void RemoveRight(string subjectId, string resourceId, Effect effect);

        /// <summary>
        /// Removes the subject's rights on the resources below the resource.
        /// </summary>
        void RemoveRightsOfChildren(string subjectId, string resourceId);

        /// <summary>
        /// Replaces the old restriction values of the subject's right on the resource by the new ones;
        /// with new ones the right becomes a restricted one of the effect.
        /// </summary>
        void ChangeRestrictionValues(string subjectId, string resourceId, Effect effect, IEnumerable<ResourceParameterValue> oldValues, IEnumerable<ResourceParameterValue> newValues);

        /// <summary>
        /// Creates the rescue (emergency) program of the workplace's version.
        /// </summary>
        void CreateRescueProgram(string version);
    }
}
