/*
 * Checks a password entry against fixed rules in a set order and returns the first rule it breaks,
 * or None when every rule passes.
 */
using System.Linq;
using Torderel.Framework.Diagnostics;
using Torderel.Security.Dcpm.Exceptions;

namespace Torderel.Security.Dcpm
{
    /// <summary>
    /// Provides functionality to validate if a <see cref="PasswordEntry"/> is valid or not.
    /// </summary>
    public class PasswordEntryValidator : IPasswordEntryValidator
    {
        #region Public methods

        /// <summary>
        /// Validates if a <see cref="PasswordEntry"/> is valid or not.
        /// </summary>
        /// <param name="passwordEntry">The <see cref="PasswordEntry"/> to validate. Must not be <c>null</c>.</param>
        /// <returns>An <see cref="InvalidPasswordEntryReason"/> value indicating the reason for the <see cref="PasswordEntry"/> being invalid.</returns>
        public InvalidPasswordEntryReason Validate(PasswordEntry passwordEntry)
        {
            Guard.ArgumentNotNull(passwordEntry, "passwordEntry");

            // The consultant number must lie in 1000..9999999. For example, 999 gives
            // ConsultantNumberTooShort and 10000000 gives ConsultantNumberTooLong.
            if (passwordEntry.ConsultantNumber < 1000)
            {
                return InvalidPasswordEntryReason.ConsultantNumberTooShort;
            }
            if (passwordEntry.ConsultantNumber > 9999999)
            {
                return InvalidPasswordEntryReason.ConsultantNumberTooLong;
            }
            // A blank or whitespace-only password reports PasswordEmpty before any length check.
            // Otherwise the length must be exactly 7, so 6 characters give PasswordTooShort and 8
            // give PasswordTooLong.
            if (string.IsNullOrWhiteSpace(passwordEntry.ConsultantNumberPassword))
            {
                return InvalidPasswordEntryReason.PasswordEmpty;
            }
            if (passwordEntry.ConsultantNumberPassword.Length < 7)
            {
                return InvalidPasswordEntryReason.PasswordTooShort;
            }
            if (passwordEntry.ConsultantNumberPassword.Length > 7)
            {
                return InvalidPasswordEntryReason.PasswordTooLong;
            }
            // Only uppercase A–Z and digits pass. A lowercase letter, or the space in "ABC D12",
            // gives PasswordContainsInvalidCharacters.
            if (!passwordEntry.ConsultantNumberPassword.All(c => "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".Contains(c)))
            {
                return InvalidPasswordEntryReason.PasswordContainsInvalidCharacters;
            }
            // A null comment is accepted; only lengths over 255 fail.
            if (passwordEntry.Comment != null && passwordEntry.Comment.Length > 255)
            {
                return InvalidPasswordEntryReason.CommentTooLong;
            }

            return InvalidPasswordEntryReason.None;
        }

        #endregion
    }
}
