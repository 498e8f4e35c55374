/*
 * Stand-in for the workplace host's object provider manager and contexts: it opens the content
 * page registered for an object key and drives it (licence, Init, Show, load off the user interface
 * thread, bind on it), and keeps the page's active objects, whose quick info follows them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.Framework.ActionModel;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Host
{
    public class ContextMasterService : IContextMasterService
    {
        public IContext ActiveContext { get; set; }

        /// <summary>
        /// Closes the context's page.
        /// </summary>
        public void RemoveContext(IContext context)
        {
            ((Context)context).Close();
            if (this.ActiveContext == context)
            {
                this.ActiveContext = null;
            }
        }
    }

    public class ObjectProviderManager : IObjectProviderManager
    {
        private readonly WorkItem rootWorkItem;
        private readonly Dictionary<string, string> objects = new Dictionary<string, string>();
        private readonly List<Context> contexts = new List<Context>();

        public ObjectProviderManager(WorkItem rootWorkItem)
        {
            this.rootWorkItem = rootWorkItem;
        }

        /// <summary>
        /// The workspace content pages are shown in.
        /// </summary>
        public string WorkspaceKey { get; set; }

        /// <summary>
        /// Maps an object key to the id of the content visualizer work item that shows it.
        /// </summary>
        public void Register(string objectKey, string workItemId)
        {
            this.objects[objectKey] = workItemId;
        }

        public void RunObject(string objectKey)
        {
            var type = TypeCatalog.Find<WorkItemAttribute>(attribute => attribute.Id, this.objects[objectKey]);
            var workItem = (WorkItem)this.rootWorkItem.Items.AddNew(type, objectKey);
            var visualizer = (IContextContentVisualizer)workItem;
            var context = new Context(visualizer, this.rootWorkItem.Services.Get<ActionManager>(true))
            {
                Workspace = ((UIWorkItem)this.rootWorkItem).Workspaces[this.WorkspaceKey],
                QuickInfos = this.rootWorkItem.Services.Get<QuickInfoManager>(true)
            };
            // The licence check may need what Init resolves (e.g. the message manager).
            visualizer.Init(context);
            if (!visualizer.IsLicenseAvailable())
            {
                workItem.Terminate();
                return;
            }
            this.contexts.Add(context);
            this.rootWorkItem.Services.Get<ContextMasterService>(true).ActiveContext = context;
            visualizer.Show(this.WorkspaceKey);
            context.Actions.Active = visualizer.ActionContextInfo;
            context.RefreshData();
        }

        /// <summary>
        /// Makes the page that shows the smart part the active context, with its commands.
        /// </summary>
        public void Activate(object smartPart)
        {
            var context = this.contexts.FirstOrDefault(c => ((WorkItem)c.Visualizer).Items.Contains(smartPart));
            if (context != null)
            {
                this.rootWorkItem.Services.Get<ContextMasterService>(true).ActiveContext = context;
                context.Actions.Active = context.Visualizer.ActionContextInfo;
                context.Visualizer.OnContentActivated();
                context.QuickInfos.Update(context);
            }
        }
    }

    public class Context : IContext
    {
        private readonly List<IActiveObjectContext> activeObjects = new List<IActiveObjectContext>();

        public Context(IContextContentVisualizer visualizer, ActionManager actions)
        {
            this.Visualizer = visualizer;
            this.Actions = actions;
        }

        internal IContextContentVisualizer Visualizer { get; }

        internal ActionManager Actions { get; }

        internal IWorkspace Workspace { get; set; }

        internal QuickInfoManager QuickInfos { get; set; }

        /// <summary>
        /// Closes the page: its views leave the workspace and its work item ends.
        /// </summary>
        internal void Close()
        {
            var workItem = (WorkItem)this.Visualizer;
            this.Visualizer.OnContextClosing(new CancelEventArgs());
            this.QuickInfos.Close(this);
            foreach (var smartPart in workItem.Items.OfType<ISmartPart>().ToList())
            {
                this.Workspace.Close(smartPart);
            }
            workItem.Terminate();
        }

        /// <summary>
        /// Loads the page's data off the user interface thread and binds it on that thread; without
        /// a user interface the load is waited for.
        /// </summary>
        public void RefreshData()
        {
            var prepared = this.Visualizer.PrepareLoadDataAsync(null, CancellationToken.None);
            LoadAndBind(() => this.Visualizer.LoadDataAsync(prepared, null, CancellationToken.None), data =>
            {
                this.Visualizer.BindData(data);
                this.Actions.QueryStatus();
            }, this.Visualizer.OnError);
        }

        public IEnumerable<IActiveObjectContext> GetActiveObjects()
        {
            return this.activeObjects.ToList();
        }

        public void ActivateActiveObjects(ActiveObjectContext activeObject)
        {
            this.activeObjects.RemoveAll(active => active.Key == activeObject.Key);
            this.activeObjects.Add(activeObject);
            (this.Visualizer.ActionContextInfo?.Handler as IActionContextAwareHandler)?.SetActionObjectContext(this.activeObjects.ToList());
            this.Visualizer.OnActiveObjectChangeCompleted();
            this.QuickInfos.Update(this);
            this.Actions.QueryStatus();
        }

        /// <summary>
        /// Loads off the user interface thread and binds on it (a failed load goes to the error
        /// handler); without a user interface the load is waited for.
        /// </summary>
        internal static void LoadAndBind(Func<object> load, Action<object> bind, Action<Exception> onError)
        {
            var userInterface = SynchronizationContext.Current;
            Action<Task<object>> done = task =>
            {
                if (task.IsFaulted)
                {
                    onError(task.Exception.InnerException);
                    return;
                }
                bind(task.Result);
            };
            var loading = Task.Run(load);
            if (userInterface == null)
            {
                ((IAsyncResult)loading).AsyncWaitHandle.WaitOne();
                done(loading);
                return;
            }
            loading.ContinueWith(task => userInterface.Post(state => done(task), null));
        }
    }
}
