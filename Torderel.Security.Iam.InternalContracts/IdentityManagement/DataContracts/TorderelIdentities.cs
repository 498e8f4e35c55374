/*
 * A list of TORDEREL identities.
 */
using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class TorderelIdentities : List<TorderelIdentity>
    {
    }
}
