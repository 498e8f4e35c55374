/*
 * Stand-in for the workplace host's quick info: once shown, it shows the details of the active
 * page's active object by the visualizer registered for the object's key (built in the page's
 * work item, Init and Show once, then load off the user interface thread and bind on it for each
 * change of the page's active objects) in the quick-info workspace, captioned by its detail title.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Host
{
    public class QuickInfoManager : IQuickInfoManager
    {
        private readonly WorkItem rootWorkItem;
        private readonly Dictionary<string, string> visualizers = new Dictionary<string, string>();
        private bool shown;

        public QuickInfoManager(WorkItem rootWorkItem)
        {
            this.rootWorkItem = rootWorkItem;
        }

        /// <summary>
        /// The workspace quick infos are shown in.
        /// </summary>
        public string WorkspaceKey { get; set; }

        /// <summary>
        /// Maps an active object's key to the id of the quick-info visualizer work item that shows it.
        /// </summary>
        public void Register(string activeObjectKey, string workItemId)
        {
            this.visualizers[activeObjectKey] = workItemId;
        }

        public void ShowQuickInfo()
        {
            this.shown = true;
            this.Update(this.rootWorkItem.Services.Get<IContextMasterService>(true).ActiveContext);
        }

        internal void Update(IContext context)
        {
            var activeObject = context?.GetActiveObjects().FirstOrDefault(a => this.visualizers.ContainsKey(a.Key));
            if (!this.shown || activeObject == null)
            {
                return;
            }
            var page = (WorkItem)((Context)context).Visualizer;
            var id = this.visualizers[activeObject.Key];
            var visualizer = (IQuickInfoVisualizer)page.WorkItems.Get(id);
            if (visualizer == null)
            {
                visualizer = (IQuickInfoVisualizer)page.Items.AddNew(TypeCatalog.Find<WorkItemAttribute>(attribute => attribute.Id, id), id);
                visualizer.Init(context);
                visualizer.Show(this.WorkspaceKey);
            }
            var activeObjects = context.GetActiveObjects().ToList();
            visualizer.ShowLoadPrompt();
            Context.LoadAndBind(() => visualizer.LoadDataAsync(activeObjects, CancellationToken.None), data =>
            {
                visualizer.BindData(data);
                ((Control)((UIWorkItem)this.rootWorkItem).Workspaces[this.WorkspaceKey]).Text = visualizer.GetDetailTitle();
                visualizer.HidePrompt();
            }, visualizer.OnError);
        }

        /// <summary>
        /// Ends the quick infos of a closing page: their views leave the workspace.
        /// </summary>
        internal void Close(Context context)
        {
            foreach (var visualizer in ((WorkItem)context.Visualizer).WorkItems.OfType<IQuickInfoVisualizer>())
            {
                visualizer.OnContextClosing(new CancelEventArgs());
                ((WorkItem)visualizer).Items.OfType<ISmartPart>().ToList().ForEach(((UIWorkItem)this.rootWorkItem).Workspaces[this.WorkspaceKey].Close);
            }
        }
    }
}
