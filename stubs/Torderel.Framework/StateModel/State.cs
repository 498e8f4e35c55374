/*
 * Stand-in for the host framework's state of a work item: values by key; every write raises
 * StateChanged, which the builder routes to [StateChanged(key)] methods.
 */
using System;
using System.Collections.Generic;

namespace Torderel.Framework.StateModel
{
    public class State
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public object this[string key]
        {
            get
            {
                object value;
                return this.values.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                this.values[key] = value;
                this.StateChanged?.Invoke(this, new StateChangedEventArgs(key, value));
            }
        }

        public bool Contains(string key)
        {
            return this.values.ContainsKey(key);
        }

    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(string key, object newValue)
        {
            this.Key = key;
            this.NewValue = newValue;
        }

        public string Key { get; }

        public object NewValue { get; }
    }

    /// <summary>
    /// Injects the work item's state value of the key into the property when the object is built.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class StateAttribute : Attribute
    {
        public StateAttribute(string key)
        {
            this.Key = key;
        }

        public string Key { get; }
    }

    /// <summary>
    /// Calls the method (object sender, StateChangedEventArgs e) whenever the work item's state
    /// value of the key is written.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class StateChangedAttribute : Attribute
    {
        public StateChangedAttribute(string key)
            : this(key, EventModel.ThreadOption.Publisher)
        {
        }

        public StateChangedAttribute(string key, EventModel.ThreadOption threadOption)
        {
            this.Key = key;
            this.Thread = threadOption;
        }

        public string Key { get; }

        public EventModel.ThreadOption Thread { get; }
    }
}
