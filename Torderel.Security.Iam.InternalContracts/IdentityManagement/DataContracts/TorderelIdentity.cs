/*
 * A TORDEREL identity: one person with an account (base identity) at each of its identity providers.
 */
using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class TorderelIdentity
    {
        public string Identifier { get; set; }

        public string Givenname { get; set; }

        public string Surname { get; set; }

        public List<BaseIdentity> BaseIdentities { get; set; } = new List<BaseIdentity>();
    }
}
