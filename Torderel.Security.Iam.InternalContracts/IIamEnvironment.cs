/*
 * The IAM environment of the host: policy management on or off, offline mode and its token files.
 */
using Torderel.ConfigDB;

namespace Torderel.Security.Iam.InternalContracts
{
    public interface IIamEnvironment
    {
        bool PolicyManagementActive();

        bool CanUseOfflineToken(IConfigDB configDb);

        string DataCenterPasswordsFileName(IConfigDB configDb);

        T ReadToken<T>(string fileName);
    }
}
