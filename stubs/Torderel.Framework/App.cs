/*
 * Stand-in for the host framework's application: BeginRun builds the root work item that carries
 * the host's services and workspaces; EndRun ends it.
 */
using Torderel.Framework.PresentationModel;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework
{
    public class App
    {
        public WorkItem RootWorkItem { get; private set; }

        public void BeginRun()
        {
            this.RootWorkItem = new UIWorkItem { ID = "RootWorkItem" };
        }

        public void EndRun()
        {
            this.RootWorkItem?.Terminate();
            this.RootWorkItem = null;
        }
    }
}
