/*
 * The answer to reading all password entries: the entries and the result.
 */
using System.Collections.Generic;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.Dcpm;

namespace Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement
{
    public class PasswordEntriesResponse
    {
        public IEnumerable<PasswordEntry> PasswordEntries { get; set; }

        public OperationResult Result { get; } = new OperationResult();
    }
}
