/*
 * Selects the roles to read: the role with the identifier.
 */
namespace Torderel.Security.AccessManagement.MessageContracts
{
    public class TorderelRoleFilter
    {
        public TorderelRoleFilter(string torderelRoleIdentifier)
        {
            this.TorderelRoleIdentifier = torderelRoleIdentifier;
        }

        public string TorderelRoleIdentifier { get; }
    }
}
