/*
 * Stand-in for the host framework's identification of an identity provider.
 */
namespace Torderel.Framework.Security.IdentityManagement
{
    public enum ProviderType
    {
        Windows,
        Wma,
        ActiveDirectory,
        LocalActiveDirectory,
        LocalComputerUsers,
        ApplicationPool,
        ActiveDirectoryLightweightBaseIdentity,
        NukoCoreUser,
        DataCenter,
        WINDOWSNETWORK,
        Nuko
    }

    public class ProviderIdentifier
    {
        public ProviderType ProviderType { get; set; }

        /// <summary>
        /// Where the provider is reached, e.g. an LDAP path.
        /// </summary>
        public string ProviderEndpoint { get; set; }
    }
}
