/*
 * One data-centre password entry: a consultant number's password and comment, with the time and the
 * user of its last change.
 */
using System;

namespace Torderel.Security.Dcpm
{
    public class PasswordEntry
    {
        public PasswordEntry()
        {
        }

        public PasswordEntry(int consultantNumber, string consultantNumberPassword, string comment)
        {
            ConsultantNumber = consultantNumber;
            ConsultantNumberPassword = consultantNumberPassword;
            Comment = comment;
        }

        public int ConsultantNumber { get; set; }

        public string ConsultantNumberPassword { get; set; }

        public string Comment { get; set; }

        public DateTime ModifiedDateTime { get; set; }

        public string ModifiedUsername { get; set; }

        /// <summary>
        /// Two entries are equal when their number, password and comment are; the change stamps do not count.
        /// </summary>
        public override bool Equals(object obj)
        {
            PasswordEntry other = obj as PasswordEntry;
            return other != null && other.ConsultantNumber == ConsultantNumber &&
                   other.ConsultantNumberPassword == ConsultantNumberPassword && other.Comment == Comment;
        }

        public override int GetHashCode()
        {
            return ConsultantNumber;
        }
    }
}
