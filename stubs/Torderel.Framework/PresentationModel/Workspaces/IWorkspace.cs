/*
 * Stand-in for the host framework's workspace: a place in the window where smart parts are shown.
 */
using System;

namespace Torderel.Framework.PresentationModel.Workspaces
{
    public interface IWorkspace
    {
        event EventHandler<WorkspaceEventArgs> SmartPartClosed;

        void Show(object smartPart);

        void Activate(object smartPart);

        void Close(object smartPart);
    }

    public class WorkspaceEventArgs : EventArgs
    {
        public WorkspaceEventArgs(object smartPart)
        {
            this.SmartPart = smartPart;
        }

        public object SmartPart { get; }
    }
}
