/*
 * A TORDEREL group as a role's subject.
 */
namespace Torderel.Security.AccessManagement.DataContracts
{
    public class TorderelGroupRepresent
    {
        public string Displayname { get; set; }
    }
}
