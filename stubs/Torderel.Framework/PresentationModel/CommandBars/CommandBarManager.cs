/*
 * Stand-in for the host's command bar manager: a host per key and work item; its context menu
 * offers the active page's commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
        private readonly List<ControlTemplate> templates = new List<ControlTemplate>();

        public CommandBarHost(ActionManager actionManager)
        {
            this.actionManager = actionManager;
        }

        public event EventHandler<DataEventArgs<ICommandBarControlTemplate>> BeforeContextMenuShowing;

        /// <summary>
        /// The entries of the host's context menu; each keeps the text given to it.
        /// </summary>
        public IEnumerable<ControlTemplate> ControlTemplates => this.templates;

        /// <summary>
        /// The context menu of a control: the active page's commands, as their status allows.
        /// </summary>
        public ContextMenuStrip CreateContextMenu()
        {
            var actions = this.actionManager.Actions.ToList();
            this.templates.AddRange(actions.Where(action => !this.templates.Exists(t => t.Name == action)).Select(action => new ControlTemplate { Name = action, Text = this.actionManager.GetText(action) }));
            this.BeforeContextMenuShowing?.Invoke(this, new DataEventArgs<ICommandBarControlTemplate>(this));
            var menu = new ContextMenuStrip();
            foreach (var template in this.templates.Where(t => actions.Contains(t.Name)))
            {
                var status = this.actionManager.GetStatus(template.Name);
                var command = template.Name;
                menu.Items.Add(new ToolStripMenuItem(template.Text, null, (sender, e) => this.actionManager.Execute(command))
                {
                    Enabled = status.Executable,
                    Visible = status.Visible
                });
            }
            return menu;
        }
    }
}
