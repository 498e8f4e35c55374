/*
 * The first rule a password entry breaks, or None.
 */
namespace Torderel.Security.Dcpm.Exceptions
{
    public enum InvalidPasswordEntryReason
    {
        None,
        ConsultantNumberTooShort,
        ConsultantNumberTooLong,
        PasswordEmpty,
        PasswordTooShort,
        PasswordTooLong,
        PasswordContainsInvalidCharacters,
        CommentTooLong
    }
}
