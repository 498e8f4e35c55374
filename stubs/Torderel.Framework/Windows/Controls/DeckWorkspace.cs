/*
 * Stand-in for the host framework's deck workspace: shows one smart part at a time, without a
 * caption; it is hidden until it shows one.
 */
using System;
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Windows.Controls
{
    public class DeckWorkspace : Panel, IWorkspace
    {
        public event EventHandler<WorkspaceEventArgs> SmartPartClosed;

        public WorkItem WorkItem { get; set; }

        public IWorkspaceManager WorkspaceManager { get; set; }

        public void Show(object smartPart)
        {
            var control = (Control)smartPart;
            control.Dock = DockStyle.Fill;
            this.Controls.Clear();
            this.Controls.Add(control);
            this.Visible = true;
        }

        public void Activate(object smartPart)
        {
        }

        public void Close(object smartPart)
        {
            if (this.Controls.Contains((Control)smartPart))
            {
                this.Controls.Remove((Control)smartPart);
                this.Visible = false;
                this.SmartPartClosed?.Invoke(this, new WorkspaceEventArgs(smartPart));
            }
        }
    }
}
