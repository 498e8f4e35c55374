/*
 * Stand-in for the host's shell window: a menu of the functions the plug-ins offer, a tool bar
 * with the active page's commands and the tab workspace in which the pages are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.Framework.ActionModel;
using Torderel.Framework.EventModel;
using Torderel.Framework.Host;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Shell
{
    public class ShellForm : Form
    {
        public const string ContentWorkspaceKey = "ContentWorkspace";

        private readonly ToolStripMenuItem functions = new ToolStripMenuItem("Funktionen");
        private readonly ToolStrip commands = new ToolStrip();
        private readonly ActionManager actionManager;

        public ShellForm(WorkItem rootWorkItem)
        {
            this.Text = "Security";
            this.Width = 1000;
            this.Height = 700;
            this.Workspace = new TabWorkspace { Dock = DockStyle.Fill };
            var menu = new MenuStrip();
            menu.Items.Add(this.functions);
            this.Controls.Add(this.Workspace);
            this.Controls.Add(this.commands);
            this.Controls.Add(menu);
            this.MainMenuStrip = menu;
            ((UIWorkItem)rootWorkItem).Workspaces.Add(this.Workspace, ContentWorkspaceKey);
            var objectProviderManager = (ObjectProviderManager)rootWorkItem.Services.Get<IObjectProviderManager>(true);
            objectProviderManager.WorkspaceKey = ContentWorkspaceKey;
            this.Workspace.Selected += (sender, e) => objectProviderManager.Activate(e.TabPage?.Controls[0]);
            this.actionManager = rootWorkItem.Services.Get<ActionManager>(true);
            this.actionManager.StatusChanged += (sender, e) => this.ShowCommands();
            // The pages end (and keep their layouts) while their windows still exist.
            this.FormClosed += (sender, e) => rootWorkItem.Terminate();
        }

        public TabWorkspace Workspace { get; }

        /// <summary>
        /// Offers a function in the shell's menu; a locked function is shown disabled.
        /// </summary>
        public ToolStripMenuItem AddFunction(string text, Action action, bool enabled = true)
        {
            var item = new ToolStripMenuItem(text, null, (sender, e) => action()) { Enabled = enabled };
            this.functions.DropDownItems.Add(item);
            return item;
        }

        /// <summary>
        /// Offers a plug-in's function key, locked while a prerequisite that names it is not fulfilled.
        /// </summary>
        public ToolStripMenuItem AddFunction(string text, string functionKey, IEnumerable<Prerequisite> prerequisites, Action action)
        {
            var locked = prerequisites.Where(p => p.FunctionKeysToLockOnFailure.Contains(functionKey)).Any(p =>
            {
                p.Check();
                return !p.IsFulfilled;
            });
            return this.AddFunction(text, action, !locked);
        }

        protected override void OnLoad(EventArgs e)
        {
            EventBroker.UserInterfaceContext = System.Threading.SynchronizationContext.Current;
            base.OnLoad(e);
        }

        private void ShowCommands()
        {
            this.commands.Items.Clear();
            foreach (var action in this.actionManager.Actions)
            {
                var status = this.actionManager.GetStatus(action);
                var command = action;
                this.commands.Items.Add(new ToolStripButton(this.actionManager.GetText(action), null, (sender, e) => this.actionManager.Execute(command))
                {
                    Enabled = status.Executable,
                    Visible = status.Visible,
                    Name = action
                });
            }
        }
    }
}
