/*
 * A TORDEREL identity as a role's subject or the author of a change.
 */
using Torderel.Framework.Security.IdentityManagement;

namespace Torderel.Security.AccessManagement.DataContracts
{
    public class TorderelIdentityRepresent
    {
        public string TorderelIdentityDisplayname { get; set; }

        public string Givenname { get; set; }

        public string Surname { get; set; }

        public ActivityState ActivityState { get; set; }
    }
}
