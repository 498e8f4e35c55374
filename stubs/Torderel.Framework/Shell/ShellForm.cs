/*
 * Stand-in for the host's shell window: a menu of the functions the plug-ins offer and the tab
 * workspace in which their pages are shown.
 */
using System;
using System.Windows.Forms;
using Torderel.Framework.EventModel;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Shell
{
    public class ShellForm : Form
    {
        public const string ContentWorkspaceKey = "ContentWorkspace";

        private readonly ToolStripMenuItem functions = new ToolStripMenuItem("Functions");

        public ShellForm(WorkItem rootWorkItem)
        {
            this.Text = "Security";
            this.Width = 1000;
            this.Height = 700;
            this.Workspace = new TabWorkspace { Dock = DockStyle.Fill };
            var menu = new MenuStrip();
            menu.Items.Add(this.functions);
            this.Controls.Add(this.Workspace);
            this.Controls.Add(menu);
            this.MainMenuStrip = menu;
            ((UIWorkItem)rootWorkItem).Workspaces.Add(this.Workspace, ContentWorkspaceKey);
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

        protected override void OnLoad(EventArgs e)
        {
            EventBroker.UserInterfaceContext = System.Threading.SynchronizationContext.Current;
            base.OnLoad(e);
        }
    }
}
