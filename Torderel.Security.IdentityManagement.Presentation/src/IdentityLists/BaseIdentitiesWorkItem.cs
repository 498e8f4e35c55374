/*
 * The base of the pages listing accounts (base identities): the selected accounts are the active
 * objects and the ones the commands work on; new (File.New) and edit (Edit.EditEntry) ask for the
 * account's names in the names dialog, delete (Edit.Delete) removes the selected accounts, each
 * through the IAM manager, after which the page is loaded again.
 */
using System.Collections.Generic;
using System.Linq;
using Torderel.Framework.ActionModel;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.ClientInterfaces.ContentWorkItems;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    public abstract class BaseIdentitiesWorkItem : ContentPageWorkItem, IBaseIdentitiesWorkItem
    {
        private IList<BaseIdentity> selectedBaseIdentities = new List<BaseIdentity>();

        /// <summary>
        /// The provider a new account is added at.
        /// </summary>
        protected abstract ProviderIdentifier NewAccountProvider { get; }

        public void SetSelectedBaseIdentities(IList<BaseIdentity> baseIdentities)
        {
            this.selectedBaseIdentities = baseIdentities;
            this.Services.Get<IActionManager>(true).QueryStatus();
        }

        public void ActivateSelectedObject(IList<BaseIdentity> baseIdentities, int rowCount)
        {
            this.Activate("BaseIdentity", new Dictionary<string, string> { { "Identifiers", string.Join(";", baseIdentities.Select(b => b.Identifier)) }, { "RowCount", rowCount.ToString() } });
        }

        [ActionTarget("File.New")]
        public void AddBaseIdentity()
        {
            this.EditAccount(new BaseIdentity { ProviderIdentifier = this.NewAccountProvider });
        }

        [ActionTarget("Edit.EditEntry")]
        public void EditBaseIdentity()
        {
            this.EditAccount(this.selectedBaseIdentities.Single());
        }

        [ActionTarget("Edit.Delete")]
        public void DeleteBaseIdentity()
        {
            this.selectedBaseIdentities.ToList().ForEach(this.IamManager.DeleteBaseIdentity);
            this.Context.RefreshData();
        }

        [ActionStatus("Edit.EditEntry")]
        public void QueryEditStatus(CommandStatusQueryResult status)
        {
            status.Executable = this.selectedBaseIdentities.Count == 1;
        }

        [ActionStatus("Edit.Delete")]
        public void QueryDeleteStatus(CommandStatusQueryResult status)
        {
            status.Executable = this.selectedBaseIdentities.Count > 0;
        }

        public void SetGridHasFocus(bool gridHasFocus)
        {
            this.State[StateKeys.BaseIdentitiesViewGridHasFocus] = gridHasFocus;
        }

        private void EditAccount(BaseIdentity account)
        {
            var dialog = this.RunNamesDialog(account.GetStringValue("firstname"), account.GetStringValue("lastname"));
            if (dialog.Saved)
            {
                var changed = new BaseIdentity { Identifier = account.Identifier, ProviderIdentifier = account.ProviderIdentifier };
                changed.IdentityAttributes["firstname", true].Value = dialog.FirstName;
                changed.IdentityAttributes["lastname", true].Value = dialog.LastName;
                this.IamManager.SaveBaseIdentity(changed);
                this.Context.RefreshData();
            }
        }
    }
}
