/*
 * Stand-in for the host framework's service dependency attribute: injects a service of the work
 * item or its parents; Required makes its absence an error.
 */
using System;

namespace Torderel.Framework.ServiceModel
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class ServiceDependencyAttribute : Attribute
    {
        public bool Required { get; set; } = true;
    }
}
