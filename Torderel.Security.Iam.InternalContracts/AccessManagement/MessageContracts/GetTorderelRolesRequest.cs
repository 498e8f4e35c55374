/*
 * Asks the policy manager for the roles of a filter, with or without their subjects and change history.
 */
namespace Torderel.Security.AccessManagement.MessageContracts
{
    public class GetTorderelRolesRequest
    {
        public GetTorderelRolesRequest(TorderelRoleFilter filter, bool withChangeHistoryAndSubjects)
        {
            this.Filter = filter;
            this.WithChangeHistoryAndSubjects = withChangeHistoryAndSubjects;
        }

        public TorderelRoleFilter Filter { get; }

        public bool WithChangeHistoryAndSubjects { get; }
    }
}
