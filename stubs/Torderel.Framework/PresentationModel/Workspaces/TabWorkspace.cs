/*
 * Stand-in for the host framework's tab workspace: each smart part shown is a tab page.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.SmartParts;

namespace Torderel.Framework.PresentationModel.Workspaces
{
    public class TabWorkspace : TabControl, IWorkspace
    {
        public event EventHandler<WorkspaceEventArgs> SmartPartClosed;

        public void Show(object smartPart)
        {
            var control = (Control)smartPart;
            var page = this.FindPage(control);
            if (page == null)
            {
                page = new TabPage((control as SmartPartBase)?.Title ?? control.Text);
                control.Dock = DockStyle.Fill;
                page.Controls.Add(control);
                this.TabPages.Add(page);
            }
            this.SelectedTab = page;
        }

        public void Activate(object smartPart)
        {
            this.SelectedTab = this.FindPage((Control)smartPart) ?? this.SelectedTab;
        }

        public void Close(object smartPart)
        {
            var page = this.FindPage((Control)smartPart);
            if (page != null)
            {
                this.TabPages.Remove(page);
                this.SmartPartClosed?.Invoke(this, new WorkspaceEventArgs(smartPart));
            }
        }

        private TabPage FindPage(Control control)
        {
            return this.TabPages.Cast<TabPage>().FirstOrDefault(page => page.Controls.Contains(control));
        }
    }
}
