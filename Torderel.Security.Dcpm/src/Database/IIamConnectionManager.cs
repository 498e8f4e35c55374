/*
 * Opens connections to the IAM database.
 */
namespace Torderel.Security.Iam.Database
{
    public interface IIamConnectionManager
    {
        IIamConnection GetOpenedConnectionForWriting();

        IIamConnection GetOpenedConnectionForReading();
    }
}
