/*
 * The kind of a change of a role.
 */
namespace Torderel.Security.AccessManagement.DataContracts
{
    public enum ChangeEntryType
    {
        Created,
        Changed,
        ChangedByRightConverter,
        Deactivated,
        Activated
    }
}
