/*
 * Stand-in for the host framework's exception of a refused application access.
 */
using System;

namespace Torderel.Framework.Security
{
    public class ApplicationAccessDeniedException : Exception
    {
    }
}
