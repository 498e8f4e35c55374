/*
 * Asks for a person's names (of a TORDEREL identity or an account) in a dialog: the names shown
 * at first are set before it runs; saving takes the entered names and closes the dialog.
 */
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.PresentationModel.Workspaces;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    public sealed class NamesDialogWorkItem : UIWorkItem
    {
        private IWorkspace workspace;

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public bool Saved { get; private set; }

        public void Save(string firstName, string lastName)
        {
            this.FirstName = firstName;
            this.LastName = lastName;
            this.Saved = true;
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
            this.workspace.Show(this.Services.Get<ISmartPartManager>(true).AddNewSmartPart(NamesDialogView.Id, NamesDialogView.Id, this));
            workspaces.RemoveWorkspace(this.workspace, this);
        }
    }
}
