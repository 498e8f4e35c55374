/*
 * Stand-in for the host framework's identification of an identity provider.
 */
namespace Torderel.Framework.Security.IdentityManagement
{
    public enum ProviderType
    {
        Windows,
        Wma
    }

    public class ProviderIdentifier
    {
        public ProviderType ProviderType { get; set; }
    }
}
