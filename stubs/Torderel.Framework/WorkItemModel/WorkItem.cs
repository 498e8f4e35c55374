/*
 * Stand-in for the host framework's work item: a container of services, managed objects, child
 * work items and state. Objects added to it are built by the object builder, which injects their
 * dependencies and wires their state and event attributes to this work item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Torderel.Framework.EventModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.StateModel;

namespace Torderel.Framework.WorkItemModel
{
    public enum WorkItemStatus
    {
        Inactive,
        Active,
        TearingDown,
        Terminated
    }

    public class WorkItem : IDisposable
    {
        /// <summary>
        /// Undo actions of the wiring done by the builder (state and event handlers), run on Terminate.
        /// </summary>
        internal readonly List<Action> TearDownActions = new List<Action>();

        public WorkItem()
        {
            this.Services = new ServiceCollection(this);
            this.Items = new ManagedObjectCollection(this);
            this.WorkItems = new WorkItemCollection(this);
            this.State = new State();
        }

        public string ID { get; internal set; }

        public WorkItem Parent { get; private set; }

        public WorkItem RootWorkItem => this.Parent == null ? this : this.Parent.RootWorkItem;

        public ServiceCollection Services { get; }

        public ManagedObjectCollection Items { get; }

        /// <summary>
        /// The smart parts built in this work item, by id.
        /// </summary>
        public ManagedObjectCollection SmartParts => this.Items;

        public WorkItemCollection WorkItems { get; }

        public State State { get; }

        public WorkItemStatus Status { get; private set; }

        public event EventHandler RunStarted;

        public event EventHandler Activated;

        internal EventBroker EventBroker => this.Parent == null ? (this.eventBroker ?? (this.eventBroker = new EventBroker())) : this.RootWorkItem.EventBroker;
        private EventBroker eventBroker;

        internal void SetParent(WorkItem parent)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Called by the builder once the work item is built up inside its parent.
        /// </summary>
        internal void Initialize()
        {
            this.OnInitialized();
        }

        public void Run()
        {
            this.OnRunStarted();
        }

        public void Activate()
        {
            this.Status = WorkItemStatus.Active;
            this.OnActivated();
        }

        /// <summary>
        /// Ends the work item, its children, its objects (IBuilderAware ones are told) and their wiring;
        /// later calls do nothing.
        /// </summary>
        public void Terminate()
        {
            if (this.Status == WorkItemStatus.TearingDown || this.Status == WorkItemStatus.Terminated)
            {
                return;
            }
            this.Status = WorkItemStatus.TearingDown;
            this.OnTerminating(new CancelEventArgs());
            foreach (var child in new List<WorkItem>(this.WorkItems))
            {
                child.Terminate();
            }
            foreach (var item in this.Items.OfType<IBuilderAware>().ToList())
            {
                item.OnTearingDown();
            }
            this.TearDownActions.ForEach(action => action());
            this.TearDownActions.Clear();
            this.Parent?.WorkItems.Remove(this);
            this.Parent?.Items.Remove(this);
            this.Status = WorkItemStatus.Terminated;
        }

        protected virtual void OnInitialized()
        {
        }

        protected virtual void OnRunStarted()
        {
            this.RunStarted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnActivated()
        {
            this.Activated?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnTerminating(CancelEventArgs args)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Disposing a work item ends it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Terminate();
            }
        }
    }
}
