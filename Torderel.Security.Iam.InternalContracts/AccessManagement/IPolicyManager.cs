/*
 * The policy management of the workplace (DAP): whether the rights it holds are in an invalid
 * version, which the rights converter must repair; its roles, with their subjects and history.
 */
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.AccessManagement.MessageContracts;

namespace Torderel.Security.AccessManagement.Interfaces
{
    public interface IPolicyManager
    {
        bool DapHasInvalidRight { get; }

        GetTorderelRolesResponse GetTorderelRoles(GetTorderelRolesRequest request);

        /// <summary>
        /// Fills the role's Subjects and ChangeHistory.
        /// </summary>
        void AddChangeHistoryAndSubjectsToTorderelRole(TorderelRole torderelRole);
    }
}
