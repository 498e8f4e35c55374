/*
 * Holds one employee's names and WMA ID as a plain value.
 */
namespace Torderel.Security.Registration.Contract
{
    public struct OfficeEmployee
    {
        /// <summary>
        /// Returns a new value on each read, with empty names and a zero WMA ID.
        /// </summary>
        public static OfficeEmployee None => new OfficeEmployee
        {
            Givenname = string.Empty,
            Surname = string.Empty,
            WmaId = 0
        };

        public string Givenname;
        public string Surname;
        public long WmaId;
    }
}
