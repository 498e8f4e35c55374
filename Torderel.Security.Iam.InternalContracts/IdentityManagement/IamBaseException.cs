/*
 * An error of IAM that its message explains to the user.
 */
using System;

namespace Torderel.Security.Iam.InternalContracts
{
    public class IamBaseException : Exception
    {
        public IamBaseException(string message)
            : base(message)
        {
        }
    }
}
