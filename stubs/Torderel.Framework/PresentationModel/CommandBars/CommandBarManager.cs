/*
 * Stand-in for the host's command bar manager: a host per key and work item; its context menu
 * offers the active page's commands.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Torderel.Framework.ActionModel;
using Torderel.Framework.EventModel;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.PresentationModel.CommandBars
{
    public class CommandBarManager : ICommandBarManager
    {
        private readonly ActionManager actionManager;
        private readonly Dictionary<Tuple<string, WorkItem>, ICommandBarHost> hosts = new Dictionary<Tuple<string, WorkItem>, ICommandBarHost>();

        public CommandBarManager(ActionManager actionManager)
        {
            this.actionManager = actionManager;
        }

        public ICommandBarHost GetHost(string key, WorkItem workItem)
        {
            ICommandBarHost host;
            return this.hosts.TryGetValue(Tuple.Create(key, workItem), out host) ? host : null;
        }

        public ICommandBarHost AddNewHost(string key, WorkItem workItem, string templateKey)
        {
            return this.hosts[Tuple.Create(key, workItem)] = new CommandBarHost(this.actionManager);
        }
    }

    public class CommandBarHost : ICommandBarHost, ICommandBarControlTemplate
    {
        private readonly ActionManager actionManager;

        public CommandBarHost(ActionManager actionManager)
        {
            this.actionManager = actionManager;
        }

        public event EventHandler<DataEventArgs<ICommandBarControlTemplate>> BeforeContextMenuShowing;

        /// <summary>
        /// The context menu of a control: the active page's commands, as their status allows.
        /// </summary>
        public ContextMenuStrip CreateContextMenu()
        {
            this.BeforeContextMenuShowing?.Invoke(this, new DataEventArgs<ICommandBarControlTemplate>(this));
            var menu = new ContextMenuStrip();
            foreach (var action in this.actionManager.Actions)
            {
                var status = this.actionManager.GetStatus(action);
                var command = action;
                menu.Items.Add(new ToolStripMenuItem(this.actionManager.GetText(action), null, (sender, e) => this.actionManager.Execute(command))
                {
                    Enabled = status.Executable,
                    Visible = status.Visible
                });
            }
            return menu;
        }
    }
}
