/*
 * An attribute shown to the user: its name and its caption.
 */
namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class IdentityAttributeInfo
    {
        public string Name { get; set; }

        public string Alias { get; set; }
    }
}
