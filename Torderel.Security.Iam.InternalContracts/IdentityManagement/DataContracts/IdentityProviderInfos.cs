/*
 * A list of identity providers.
 */
using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class IdentityProviderInfos : List<IdentityProviderInfo>
    {
    }
}
