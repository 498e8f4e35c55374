/*
 * The marker interface that GetInstance returns. Callers cast it to IAdIdentityProvider,
 * IExchangeIdentityProvider or ILocalIdentityProvider.
 */
namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider
{
    /// <summary>
    /// Windows identity provider (marker for the provider object).
    /// </summary>
    public interface IWindowsIdentityProvider
    {
    }
}
