/*
 * Stand-in for the host framework's object builder attributes.
 */
using System;

namespace Torderel.Framework.ObjectBuilder
{
    public enum NotPresentBehavior
    {
        Assert,
        CreateNew,
        Ignore
    }

    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class InjectionConstructorAttribute : Attribute
    {
    }

    /// <summary>
    /// Injects the work item, a registered dependency or an object of the work item; by default a
    /// new one is built when none is present.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class DependencyAttribute : Attribute
    {
        public NotPresentBehavior NotPresentBehavior { get; set; } = NotPresentBehavior.CreateNew;
    }

    /// <summary>
    /// An object told when the builder has built it up and when its work item tears it down.
    /// </summary>
    public interface IBuilderAware
    {
        void OnBuiltUp(string id);

        void OnTearingDown();
    }
}
