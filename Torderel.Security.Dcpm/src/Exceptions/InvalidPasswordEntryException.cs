/*
 * Thrown for a password entry that breaks a rule; tells which.
 */
using System;

namespace Torderel.Security.Dcpm.Exceptions
{
    public class InvalidPasswordEntryException : Exception
    {
        public InvalidPasswordEntryException(InvalidPasswordEntryReason reason)
            : base("Invalid password entry: " + reason)
        {
            Reason = reason;
        }

        public InvalidPasswordEntryReason Reason { get; private set; }
    }
}
