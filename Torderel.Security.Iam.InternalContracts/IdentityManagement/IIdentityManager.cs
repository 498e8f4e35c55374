/*
 * The IAM server's identity management service: TORDEREL identities with their base identities, and
 * the identity providers.
 */
using Torderel.Security.IdentityManagement.Messages;

namespace Torderel.Security.IdentityManagement
{
    public interface IIdentityManager
    {
        TorderelIdentityResponse GetTorderelIdentity(TorderelIdentityRequest request);

        GetTorderelIdentitiesResponse GetTorderelIdentities(GetTorderelIdentitiesRequest request);

        GetProviderInfosResponse GetProviderInfos();
    }
}
