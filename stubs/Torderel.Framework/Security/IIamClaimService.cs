/*
 * Stand-in for the host framework's IAM claim service (the logged-on user's claims); the plug-ins
 * only ask for it.
 */
namespace Torderel.Framework.Security
{
    public interface IIamClaimService
    {
    }

    public class IamClaimService : IIamClaimService
    {
    }
}
