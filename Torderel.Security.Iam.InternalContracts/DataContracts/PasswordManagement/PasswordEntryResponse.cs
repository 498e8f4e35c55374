/*
 * The answer to reading one password entry: the entry, if found, and the result.
 */
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.Dcpm;

namespace Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement
{
    public class PasswordEntryResponse
    {
        public PasswordEntry PasswordEntry { get; set; }

        public OperationResult Result { get; } = new OperationResult();
    }
}
