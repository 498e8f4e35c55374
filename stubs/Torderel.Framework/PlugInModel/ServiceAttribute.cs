/*
 * Stand-in for the host framework's plug-in service attribute: when the plug-in loads, the marked class
 * is registered as a service under each type named.
 */
using System;

namespace Torderel.Framework.PlugInModel
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ServiceAttribute : Attribute
    {
        public ServiceAttribute(Type registerAs)
        {
            this.RegisterAs = registerAs;
        }

        public Type RegisterAs { get; }
    }
}
