/*
 * Stand-in for the host framework's user-interface work item: a work item with workspaces, found
 * by key here or in a parent (the shell registers its own in the root work item).
 */
using System.Collections.Generic;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.PresentationModel
{
    public class UIWorkItem : WorkItem
    {
        public UIWorkItem()
        {
            this.Workspaces = new WorkspaceCollection(this);
        }

        public WorkspaceCollection Workspaces { get; }
    }

    public class WorkspaceCollection
    {
        private readonly WorkItem owner;
        private readonly Dictionary<string, IWorkspace> workspaces = new Dictionary<string, IWorkspace>();

        internal WorkspaceCollection(WorkItem owner)
        {
            this.owner = owner;
        }

        public void Add(IWorkspace workspace, string key)
        {
            this.workspaces[key] = workspace;
        }

        public IWorkspace this[string key]
        {
            get
            {
                for (var workItem = this.owner; workItem != null; workItem = workItem.Parent)
                {
                    IWorkspace workspace;
                    if ((workItem as UIWorkItem)?.Workspaces.workspaces.TryGetValue(key, out workspace) == true)
                    {
                        return workspace;
                    }
                }
                throw new KeyNotFoundException("No workspace is registered under " + key + ".");
            }
        }
    }
}
