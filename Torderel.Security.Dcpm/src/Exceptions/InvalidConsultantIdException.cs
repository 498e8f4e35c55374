/*
 * Thrown for a stored row whose consultant number differs from the one in its data.
 */
using System;

namespace Torderel.Security.Dcpm.Exceptions
{
    public class InvalidConsultantIdException : Exception
    {
        public InvalidConsultantIdException()
            : base("The consultant number of the row differs from the one in its data.")
        {
        }
    }
}
