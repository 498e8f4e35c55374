/*
 * Shows groups read-only in a modal window, or in the workspace the state names. The groups, the
 * attributes shown of them and that workspace are put into the state
 * (StateKeys.ShowGroupsReadOnlyWorkItem*) before the work item runs.
 */
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Security.IdentityManagement.Globals;

namespace Torderel.Security.IdentityManagement.Presentation
{
    public sealed class ShowGroupsReadOnlyWorkItem : UIWorkItem
    {
        private const string ViewId = "Torderel.Security.IdentityManagement.Presentation.ShowGroupsReadonlyModalView";

        protected override void OnRunStarted()
        {
            base.OnRunStarted();
            var target = this.State[StateKeys.ShowGroupsReadOnlyWorkItemWorkspace] as IWorkspace;
            if (target != null)
            {
                target.Show(this.Services.Get<ISmartPartManager>(true).AddNewSmartPart(ViewId, ViewId, this));
                return;
            }
            var workspaces = this.Services.Get<IWorkspaceManager>(true);
            var workspace = workspaces.AddNewWorkspace(null, "Torderel.Framework.PresentationModel.Workspaces.SdiWorkspace", this);
            workspace.Show(this.Services.Get<ISmartPartManager>(true).AddNewSmartPart(ViewId, ViewId, this));
            workspaces.RemoveWorkspace(workspace, this);
        }
    }
}
