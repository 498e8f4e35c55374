/*
 * Stand-in for the host framework's event broker: events marked [EventPublication(topic)] reach the
 * methods marked [EventSubscription(topic)] of objects built in the scope's work items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.EventModel
{
    public enum PublicationScope
    {
        Global,
        WorkItem,
        Descendants
    }

    /// <summary>
    /// Where a handler runs: on the thread that raised it, or on the user interface thread.
    /// </summary>
    public enum ThreadOption
    {
        Publisher,
        UserInterface,
        Sender
    }

    [AttributeUsage(AttributeTargets.Event, AllowMultiple = true)]
    public sealed class EventPublicationAttribute : Attribute
    {
        public EventPublicationAttribute(string topic)
            : this(topic, PublicationScope.Global)
        {
        }

        public EventPublicationAttribute(string topic, PublicationScope scope)
        {
            this.Topic = topic;
            this.Scope = scope;
        }

        public string Topic { get; }

        public PublicationScope Scope { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic)
            : this(topic, ThreadOption.Publisher)
        {
        }

        public EventSubscriptionAttribute(string topic, ThreadOption thread)
        {
            this.Topic = topic;
            this.Thread = thread;
        }

        public string Topic { get; }

        public ThreadOption Thread { get; }
    }

    public class DataEventArgs<T> : EventArgs
    {
        public DataEventArgs(T data)
        {
            this.Data = data;
        }

        public T Data { get; }
    }

    internal sealed class EventBroker
    {
        /// <summary>
        /// The user interface thread's context, set by the shell; without it handlers run on the
        /// publisher's thread.
        /// </summary>
        internal static SynchronizationContext UserInterfaceContext;

        private readonly List<Subscription> subscriptions = new List<Subscription>();

        internal static void Invoke(ThreadOption thread, Action action)
        {
            var context = UserInterfaceContext;
            if (thread == ThreadOption.UserInterface && context != null && SynchronizationContext.Current != context)
            {
                context.Send(state => action(), null);
                return;
            }
            action();
        }

        internal void Subscribe(WorkItem workItem, object subscriber, MethodInfo method, EventSubscriptionAttribute attribute)
        {
            var subscription = new Subscription { WorkItem = workItem, Subscriber = subscriber, Method = method, Attribute = attribute };
            lock (this.subscriptions)
            {
                this.subscriptions.Add(subscription);
            }
            workItem.TearDownActions.Add(() => { lock (this.subscriptions) { this.subscriptions.Remove(subscription); } });
        }

        internal void Publish(WorkItem workItem, object publisher, EventInfo eventInfo, EventPublicationAttribute attribute)
        {
            var relay = new Relay { Broker = this, WorkItem = workItem, Attribute = attribute };
            var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, relay, typeof(Relay).GetMethod(nameof(Relay.Fire)));
            eventInfo.AddEventHandler(publisher, handler);
            workItem.TearDownActions.Add(() => eventInfo.RemoveEventHandler(publisher, handler));
        }

        private void Fire(WorkItem publisherWorkItem, EventPublicationAttribute attribute, object sender, EventArgs e)
        {
            List<Subscription> targets;
            lock (this.subscriptions)
            {
                targets = this.subscriptions.Where(s => s.Attribute.Topic == attribute.Topic && InScope(publisherWorkItem, s.WorkItem, attribute.Scope)).ToList();
            }
            foreach (var target in targets)
            {
                Invoke(target.Attribute.Thread, () => Call(target.Method, target.Subscriber, sender, e));
            }
        }

        internal static void Call(MethodInfo method, object target, object sender, EventArgs e)
        {
            try
            {
                method.Invoke(target, new object[] { sender, e });
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            }
        }

        private static bool InScope(WorkItem publisher, WorkItem subscriber, PublicationScope scope)
        {
            switch (scope)
            {
                case PublicationScope.WorkItem:
                    return subscriber == publisher;
                case PublicationScope.Descendants:
                    for (var workItem = subscriber; workItem != null; workItem = workItem.Parent)
                    {
                        if (workItem == publisher)
                        {
                            return true;
                        }
                    }
                    return false;
                default:
                    return true;
            }
        }

        private sealed class Subscription
        {
            public WorkItem WorkItem;
            public object Subscriber;
            public MethodInfo Method;
            public EventSubscriptionAttribute Attribute;
        }

        private sealed class Relay
        {
            public EventBroker Broker;
            public WorkItem WorkItem;
            public EventPublicationAttribute Attribute;

            public void Fire(object sender, EventArgs e)
            {
                this.Broker.Fire(this.WorkItem, this.Attribute, sender, e);
            }
        }
    }
}
