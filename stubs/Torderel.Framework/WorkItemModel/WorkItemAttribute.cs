/*
 * Stand-in for the host framework's work item attribute: names a work item class by the id the
 * host looks it up by.
 */
using System;

namespace Torderel.Framework.WorkItemModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WorkItemAttribute : Attribute
    {
        public WorkItemAttribute(string id)
        {
            this.Id = id;
        }

        public string Id { get; }

        public bool Singleton { get; set; }
    }
}
