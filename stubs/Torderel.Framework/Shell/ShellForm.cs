/*
 * Stand-in for the host's shell window: a menu of the functions the plug-ins offer, a menu of the
 * active page's context links, a tool bar with its commands, the tab workspace in which the pages
 * are shown and, beside it, the quick-info workspace.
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
using Torderel.Framework.Windows.Controls;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Shell
{
    public class ShellForm : Form
    {
        public const string ContentWorkspaceKey = "ContentWorkspace";

        public const string QuickInfoWorkspaceKey = "QuickInfoWorkspace";

        private readonly ToolStripMenuItem functions = new ToolStripMenuItem("Funktionen");
        private readonly ToolStrip commands = new ToolStrip { LayoutStyle = ToolStripLayoutStyle.Flow };
        private readonly ActionManager actionManager;

        public ShellForm(WorkItem rootWorkItem)
        {
            this.Text = "Security";
            this.Width = 1000;
            this.Height = 700;
            this.Workspace = new TabWorkspace { Dock = DockStyle.Fill };
            this.QuickInfo = new DeckWorkspace { Dock = DockStyle.Right, Width = 420, Visible = false };
            var menu = new MenuStrip();
            menu.Items.Add(this.functions);
            menu.Items.Add(this.Links);
            this.Controls.Add(this.Workspace);
            this.Controls.Add(this.QuickInfo);
            this.Controls.Add(this.commands);
            this.Controls.Add(menu);
            this.MainMenuStrip = menu;
            ((UIWorkItem)rootWorkItem).Workspaces.Add(this.Workspace, ContentWorkspaceKey);
            ((UIWorkItem)rootWorkItem).Workspaces.Add(this.QuickInfo, QuickInfoWorkspaceKey);
            rootWorkItem.Services.Get<QuickInfoManager>(true).WorkspaceKey = QuickInfoWorkspaceKey;
            var objectProviderManager = (ObjectProviderManager)rootWorkItem.Services.Get<IObjectProviderManager>(true);
            objectProviderManager.WorkspaceKey = ContentWorkspaceKey;
            this.Workspace.Selected += (sender, e) => objectProviderManager.Activate(e.TabPage?.Controls[0]);
            this.actionManager = rootWorkItem.Services.Get<ActionManager>(true);
            this.actionManager.StatusChanged += (sender, e) => this.ShowCommands();
            this.actionManager.StatusChanged += (sender, e) => this.ShowLinks(rootWorkItem);
            // The pages end (and keep their layouts) while their windows still exist.
            this.FormClosed += (sender, e) => rootWorkItem.Terminate();
        }

        public TabWorkspace Workspace { get; }

        public DeckWorkspace QuickInfo { get; }

        /// <summary>
        /// The context links of the active page's active objects.
        /// </summary>
        public ToolStripMenuItem Links { get; } = new ToolStripMenuItem("Verknüpfungen");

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

        private void ShowLinks(WorkItem rootWorkItem)
        {
            this.Links.DropDownItems.Clear();
            foreach (var link in rootWorkItem.Services.Get<ContextLinkManager>(true).GetLinks(rootWorkItem.Services.Get<ContextMasterService>(true).ActiveContext))
            {
                this.Links.DropDownItems.Add(new ToolStripMenuItem(link.Link.Text, null, (sender, e) => link.Link.Run()) { Enabled = link.Validation.IsEnabled, Available = link.Validation.IsVisible });
            }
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
