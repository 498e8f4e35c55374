/*
 * Creates or edits a TORDEREL group in a dialog; the group to edit is in the state (none for a new
 * group). Saving stores the group through the IAM manager and closes the dialog.
 */
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.Presentation.Groups
{
    public sealed class TorderelGroupWorkItem : UIWorkItem, ITorderelGroupWorkItem
    {
        private IWorkspace workspace;

        public void Save(TorderelGroup torderelGroup)
        {
            this.Services.Get<IIamManager>(true).SaveTorderelGroup(torderelGroup);
            this.Close();
        }

        public void Close()
        {
            this.workspace.Close(null);
        }

        protected override void OnRunStarted()
        {
            base.OnRunStarted();
            var workspaces = this.Services.Get<IWorkspaceManager>(true);
            this.workspace = workspaces.AddNewWorkspace(null, "Torderel.Framework.PresentationModel.Workspaces.SdiWorkspace", this);
            this.workspace.Show(this.Services.Get<ISmartPartManager>(true).AddNewSmartPart(TorderelGroupView.Id, TorderelGroupView.Id, this));
            workspaces.RemoveWorkspace(this.workspace, this);
        }
    }
}
