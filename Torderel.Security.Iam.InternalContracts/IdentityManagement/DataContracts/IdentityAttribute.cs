/*
 * A named attribute of an identity.
 */
namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class IdentityAttribute
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
