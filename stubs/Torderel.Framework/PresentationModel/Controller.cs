/*
 * Stand-in for the host framework's controller: a view's logic, given the work item it is built
 * in, whose state it reads and writes.
 */
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.StateModel;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.PresentationModel
{
    public class Controller
    {
        [Dependency]
        public WorkItem WorkItem { get; set; }

        protected State State => this.WorkItem?.State;
    }
}
