/*
 * Stand-in for the host framework's marker of parameters that must not be null.
 */
using System;

namespace Torderel.Framework.Diagnostics
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
