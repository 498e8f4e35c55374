/*
 * Stand-in for the host framework's authentication service: fetching the logged-on user's TORDEREL
 * identity token sets the thread's principal. The stand-in host sets the principal when it starts.
 */
namespace Torderel.Framework.Security
{
    public interface IAuthenticationService
    {
        string GetCurrentTorderelIdentityToken();
    }
}
