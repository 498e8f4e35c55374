/*
 * Stand-in for the host framework's single-document workspace: shows a smart part modally in a
 * dialog window, sized as its window information says; closing the window closes the smart part.
 */
using System;
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Windows.Forms;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.PresentationModel.Workspaces
{
    public interface IWorkspaceManager
    {
        IWorkspace AddNewWorkspace(string key, string workspaceTypeName, WorkItem owner);

        void RemoveWorkspace(IWorkspace workspace, WorkItem owner);
    }

    public class WorkspaceManager : IWorkspaceManager
    {
        public IWorkspace AddNewWorkspace(string key, string workspaceTypeName, WorkItem owner)
        {
            var workspace = (IWorkspace)Activator.CreateInstance(typeof(WorkspaceManager).Assembly.GetType(workspaceTypeName, true));
            if (key != null)
            {
                ((UIWorkItem)owner).Workspaces.Add(workspace, key);
            }
            return workspace;
        }

        public void RemoveWorkspace(IWorkspace workspace, WorkItem owner)
        {
            (workspace as IDisposable)?.Dispose();
        }
    }

    public class SdiWorkspace : IWorkspace, IDisposable
    {
        private Form window;

        public event EventHandler<WorkspaceEventArgs> SmartPartClosed;

        /// <summary>
        /// Shows the smart part in a dialog and returns when the dialog is closed.
        /// </summary>
        public void Show(object smartPart)
        {
            var control = (Control)smartPart;
            var info = (smartPart as ISmartPartInfoProvider)?.GetSmartPartInfo(typeof(ISmartPartInfo));
            this.window = new Form
            {
                Text = info?.Title ?? control.Text,
                ClientSize = control.Size,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false,
                StartPosition = FormStartPosition.CenterParent,
                ShowInTaskbar = false
            };
            control.Dock = DockStyle.Fill;
            this.window.Controls.Add(control);
            var windowInfo = info as WindowSmartPartInfo;
            this.window.AcceptButton = windowInfo?.AcceptButton;
            this.window.CancelButton = windowInfo?.CancelButton;
            if (windowInfo?.MinimumSize.IsEmpty == false)
            {
                this.window.FormBorderStyle = FormBorderStyle.Sizable;
                this.window.MinimumSize = windowInfo.MinimumSize;
            }
            // The smart part may set its size while it loads.
            this.window.Shown += (sender, e) => this.window.ClientSize = windowInfo?.Size.IsEmpty == false ? windowInfo.Size : this.window.ClientSize;
            this.window.FormClosed += (sender, e) => this.SmartPartClosed?.Invoke(this, new WorkspaceEventArgs(smartPart));
            this.window.ShowDialog();
        }

        public void Activate(object smartPart)
        {
            this.window?.Activate();
        }

        public void Close(object smartPart)
        {
            this.window?.Close();
        }

        public void Dispose()
        {
            this.window?.Dispose();
        }
    }
}
