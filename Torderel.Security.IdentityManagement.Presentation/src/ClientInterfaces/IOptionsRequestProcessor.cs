/*
 * What the identity management's options page asks its work item: whether the provider's directory
 * knows a group.
 */
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    public interface IOptionsRequestProcessor
    {
        bool ValidateGroupName(IdentityProviderInfo providerInfo, string groupName);
    }
}
