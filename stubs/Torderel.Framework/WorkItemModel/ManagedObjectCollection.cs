/*
 * Stand-in for the host framework's collection of a work item's objects (Items): it builds new
 * objects with injection, keeps them by id and holds the dependencies registered for later builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torderel.Framework.ObjectBuilder;

namespace Torderel.Framework.WorkItemModel
{
    public class ManagedObjectCollection : IEnumerable<object>
    {
        private readonly WorkItem owner;
        private readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();
        private readonly Dictionary<Type, object> dependencies = new Dictionary<Type, object>();

        internal ManagedObjectCollection(WorkItem owner)
        {
            this.owner = owner;
        }

        public T AddNew<T>()
        {
            return (T)this.AddNew(typeof(T), null);
        }

        public T AddNew<T>(string id)
        {
            return (T)this.AddNew(typeof(T), id);
        }

        /// <summary>
        /// Builds an object of the type inside the work item; a work item becomes a child of it.
        /// </summary>
        public object AddNew(Type type, string id)
        {
            return Builder.Build(type, this.owner, id ?? Guid.NewGuid().ToString());
        }

        public void Add(object item, string id = null)
        {
            this.items.Add(new KeyValuePair<string, object>(id ?? Guid.NewGuid().ToString(), item));
        }

        public object this[string id] => this.Get(id);

        public object Get(string id)
        {
            return this.items.FirstOrDefault(pair => pair.Key == id).Value;
        }

        public T Get<T>(string id)
        {
            return (T)this.Get(id);
        }

        public void Remove(object item)
        {
            this.items.RemoveAll(pair => ReferenceEquals(pair.Value, item));
        }

        /// <summary>
        /// Makes [Dependency] of the type resolve to the instance for objects built later in this
        /// work item and its children.
        /// </summary>
        public void RegisterDependency(Type type, string key, object instance)
        {
            this.dependencies[type] = instance;
        }

        internal object FindDependency(Type type)
        {
            object instance;
            return this.dependencies.TryGetValue(type, out instance) ? instance : null;
        }

        public IEnumerator<object> GetEnumerator()
        {
            return this.items.Select(pair => pair.Value).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class WorkItemCollection : IEnumerable<WorkItem>
    {
        private readonly WorkItem owner;
        private readonly List<WorkItem> workItems = new List<WorkItem>();

        internal WorkItemCollection(WorkItem owner)
        {
            this.owner = owner;
        }

        public T AddNew<T>()
            where T : WorkItem
        {
            return this.owner.Items.AddNew<T>();
        }

        public T AddNew<T>(string id)
            where T : WorkItem
        {
            return this.owner.Items.AddNew<T>(id);
        }

        public WorkItem AddNew(Type type)
        {
            return this.AddNew(type, null);
        }

        public WorkItem AddNew(Type type, string id)
        {
            return (WorkItem)this.owner.Items.AddNew(type, id);
        }

        public WorkItem Get(string id)
        {
            return this.workItems.FirstOrDefault(workItem => workItem.ID == id);
        }

        public T Get<T>(string id)
            where T : WorkItem
        {
            return (T)this.Get(id);
        }

        internal void Add(WorkItem workItem)
        {
            this.workItems.Add(workItem);
        }

        internal void Remove(WorkItem workItem)
        {
            this.workItems.Remove(workItem);
        }

        public IEnumerator<WorkItem> GetEnumerator()
        {
            return this.workItems.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
