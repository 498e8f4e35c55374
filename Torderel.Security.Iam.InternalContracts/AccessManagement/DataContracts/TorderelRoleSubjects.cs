/*
 * The subjects that hold a role: TORDEREL identities and groups.
 */
using System.Collections.Generic;

namespace Torderel.Security.AccessManagement.DataContracts
{
    public class TorderelRoleSubjects
    {
        public List<TorderelIdentityRepresent> TorderelIdentityRepresents { get; set; } = new List<TorderelIdentityRepresent>();

        public List<TorderelGroupRepresent> TorderelGroupRepresents { get; set; } = new List<TorderelGroupRepresent>();
    }
}
