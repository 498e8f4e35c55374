/*
 * Stand-in for the host framework's service collection: services registered by type in a work item
 * and found there or in its parents.
 */
using System;
using System.Collections.Generic;

namespace Torderel.Framework.WorkItemModel
{
    public class ServiceCollection
    {
        private readonly WorkItem owner;
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        internal ServiceCollection(WorkItem owner)
        {
            this.owner = owner;
        }

        public void Add<TService>(TService service)
        {
            this.Add(typeof(TService), service);
        }

        public void Add(Type serviceType, object service)
        {
            this.services[serviceType] = service;
        }

        public TService Get<TService>()
        {
            return this.Get<TService>(false);
        }

        /// <summary>
        /// Returns the service from this work item or its parents; null when absent, unless
        /// <paramref name="ensureExists"/> asks for an exception.
        /// </summary>
        public TService Get<TService>(bool ensureExists)
        {
            return (TService)this.Get(typeof(TService), ensureExists);
        }

        public object Get(Type serviceType, bool ensureExists)
        {
            for (var workItem = this.owner; workItem != null; workItem = workItem.Parent)
            {
                object service;
                if (workItem.Services.services.TryGetValue(serviceType, out service))
                {
                    return service;
                }
            }
            if (ensureExists)
            {
                throw new ServiceMissingException(serviceType);
            }
            return null;
        }
    }

    public class ServiceMissingException : Exception
    {
        public ServiceMissingException(Type serviceType)
            : base("The service " + serviceType.FullName + " is not registered.")
        {
        }
    }
}
