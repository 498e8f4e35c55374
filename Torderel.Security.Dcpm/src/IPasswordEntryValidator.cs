/*
 * Checks a password entry against the rules for stored entries.
 */
using Torderel.Security.Dcpm.Exceptions;

namespace Torderel.Security.Dcpm
{
    public interface IPasswordEntryValidator
    {
        InvalidPasswordEntryReason Validate(PasswordEntry passwordEntry);
    }
}
