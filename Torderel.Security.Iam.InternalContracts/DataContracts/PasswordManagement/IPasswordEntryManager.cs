/*
 * Stores, reads, changes and removes the data-centre password entries, and tells of each change.
 */
using System;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.Dcpm;

namespace Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement
{
    /// <summary>
    /// Extends the reader with writes, and each write returns an OperationResult; the events carry
    /// the added entry, the update's event args, or an int for a removal, which matches the
    /// consultant number DeletePasswordEntry takes.
    /// </summary>
    public interface IPasswordEntryManager : IPasswordEntryReader
    {
        event EventHandler<PasswordEntry> PasswordEntryAdded;

        event EventHandler<UpdatedPasswordEntryEventArgs> PasswordEntryUpdated;

        event EventHandler<int> PasswordEntryDeleted;

        OperationResult CreatePasswordEntry(PasswordEntry passwordEntry);

        /// <summary>
        /// The stored entry to replace is named by the consultant number passed beside the entry.
        /// </summary>
        OperationResult UpdatePasswordEntry(int consultantNumber, PasswordEntry passwordEntry);

        OperationResult DeletePasswordEntry(int consultantNumber);
    }
}
