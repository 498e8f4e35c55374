/*
 * Names the directory attribute behind an attribute flag.
 */
using System;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common
{
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
