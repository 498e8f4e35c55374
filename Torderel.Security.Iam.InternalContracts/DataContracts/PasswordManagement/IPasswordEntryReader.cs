/*
 * Reads the data-centre password entries.
 */
namespace Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement
{
    /// <summary>
    /// Read access only; IPasswordEntryManager extends it with writes, so code typed against this
    /// interface cannot change entries.
    /// </summary>
    public interface IPasswordEntryReader
    {
        PasswordEntryResponse ReadPasswordEntry(int consultantNumber);

        PasswordEntriesResponse GetAllPasswordEntries();
    }
}
