/*
 * Stand-in for the host framework's object builder: creates an object in a work item, injects its
 * constructor parameters and properties, and wires its state and event attributes.
 */
using System;
using System.Linq;
using System.Reflection;
using Torderel.Framework.EventModel;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.StateModel;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.ObjectBuilder
{
    internal static class Builder
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static object Build(Type type, WorkItem owner, string id)
        {
            var constructors = type.GetConstructors();
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute)))
                ?? type.GetConstructor(Type.EmptyTypes) ?? constructors.Single();
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, p, owner)).ToArray();
            var instance = constructor.Invoke(arguments);
            var context = owner;
            var child = instance as WorkItem;
            if (child != null)
            {
                child.ID = id;
                child.SetParent(owner);
                owner.WorkItems.Add(child);
                context = child;
            }
            owner.Items.Add(instance, id);
            BuildUp(instance, context);
            (instance as IBuilderAware)?.OnBuiltUp(id);
            child?.Initialize();
            return instance;
        }

        /// <summary>
        /// Injects the properties of an existing object and wires its attributes to the work item.
        /// </summary>
        internal static void BuildUp(object instance, WorkItem context)
        {
            foreach (var property in instance.GetType().GetProperties(Members).Where(p => p.CanWrite))
            {
                var state = property.GetCustomAttribute<StateAttribute>();
                if (state != null)
                {
                    if (context.State.Contains(state.Key))
                    {
                        property.SetValue(instance, context.State[state.Key]);
                    }
                }
                else if (property.IsDefined(typeof(DependencyAttribute)) || property.IsDefined(typeof(ServiceDependencyAttribute)))
                {
                    property.SetValue(instance, Resolve(property.PropertyType, property, context));
                }
            }
            foreach (var method in instance.GetType().GetMethods(Members))
            {
                foreach (var stateChanged in method.GetCustomAttributes<StateChangedAttribute>())
                {
                    EventHandler<StateChangedEventArgs> handler = (sender, e) =>
                    {
                        if (e.Key == stateChanged.Key)
                        {
                            EventBroker.Invoke(stateChanged.Thread, () => EventBroker.Call(method, instance, sender, e));
                        }
                    };
                    context.State.StateChanged += handler;
                    context.TearDownActions.Add(() => context.State.StateChanged -= handler);
                }
                foreach (var subscription in method.GetCustomAttributes<EventSubscriptionAttribute>())
                {
                    context.EventBroker.Subscribe(context, instance, method, subscription);
                }
            }
            foreach (var eventInfo in instance.GetType().GetEvents(Members))
            {
                foreach (var publication in eventInfo.GetCustomAttributes<EventPublicationAttribute>())
                {
                    context.EventBroker.Publish(context, instance, eventInfo, publication);
                }
            }
        }

        private static object Resolve(Type type, ICustomAttributeProvider target, WorkItem context)
        {
            var service = (ServiceDependencyAttribute)target.GetCustomAttributes(typeof(ServiceDependencyAttribute), false).FirstOrDefault();
            if (service != null && type.IsInstanceOfType(context))
            {
                return context;
            }
            if (service != null)
            {
                return context.Services.Get(type, service.Required);
            }
            var dependency = (DependencyAttribute)target.GetCustomAttributes(typeof(DependencyAttribute), false).FirstOrDefault()
                ?? new DependencyAttribute();
            for (var workItem = context; workItem != null; workItem = workItem.Parent)
            {
                var found = type.IsInstanceOfType(workItem) ? workItem : workItem.Items.FindDependency(type);
                if (found != null)
                {
                    return found;
                }
            }
            switch (dependency.NotPresentBehavior)
            {
                case NotPresentBehavior.CreateNew:
                    return context.Items.AddNew(type, null);
                case NotPresentBehavior.Ignore:
                    return null;
                default:
                    throw new InvalidOperationException("No dependency of type " + type.FullName + " is present.");
            }
        }
    }
}
