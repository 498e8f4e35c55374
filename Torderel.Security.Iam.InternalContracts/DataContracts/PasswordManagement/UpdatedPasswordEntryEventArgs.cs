/*
 * Tells of a changed password entry: the number it had and the entry as stored now.
 */
using System;
using Torderel.Security.Dcpm;

namespace Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement
{
    public class UpdatedPasswordEntryEventArgs : EventArgs
    {
        public int OriginalConsultantNumber { get; set; }

        public PasswordEntry UpdatedPasswordEntry { get; set; }
    }
}
