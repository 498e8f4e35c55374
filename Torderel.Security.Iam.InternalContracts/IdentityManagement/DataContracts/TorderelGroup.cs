/*
 * A TORDEREL group: an IAM identity (a GUID identifier) with the attributes "name", "description"
 * and "source", and the TORDEREL identities that are its members.
 */
using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class TorderelGroup : BaseIdentity
    {
        public List<string> Members { get; set; } = new List<string>();
    }
}
