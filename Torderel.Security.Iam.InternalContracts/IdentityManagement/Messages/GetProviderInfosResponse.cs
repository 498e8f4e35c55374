/*
 * The identity providers known to the IAM server.
 */
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.Messages
{
    public class GetProviderInfosResponse
    {
        public IdentityProviderInfos IdentityProviderInfos { get; set; }
    }
}
