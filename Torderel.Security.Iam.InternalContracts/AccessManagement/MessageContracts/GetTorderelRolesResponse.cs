/*
 * The roles a filter selected, and the result of the request.
 */
using System.Collections.Generic;
using Torderel.Security.AccessManagement.DataContracts;

namespace Torderel.Security.AccessManagement.MessageContracts
{
    public class GetTorderelRolesResponse
    {
        public OperationResult Result { get; set; }

        public List<TorderelRole> TorderelRoles { get; set; } = new List<TorderelRole>();
    }
}
