/*
 * The kind of a message of the IAM server.
 */
namespace Torderel.Security.IdentityManagement.DataContracts.Enumerations
{
    public enum ReturnMessageType
    {
        Information,
        Error
    }
}
