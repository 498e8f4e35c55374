/*
 * The identity management service with what the IAM clients alone use: its settings.
 */
using Torderel.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.Iam.InternalContracts
{
    public interface IInternalIdentityManager : IIdentityManager
    {
        IdentityManagerSettings Settings { get; }

        void SaveSettings(IdentityManagerSettings settings);
    }
}
