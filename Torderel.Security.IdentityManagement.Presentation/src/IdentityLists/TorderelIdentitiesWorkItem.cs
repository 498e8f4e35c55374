/*
 * The list of TORDEREL identities, a content page: the identities are loaded from the identity
 * service (the loading flag in the state meanwhile) into the state the view shows; the selected
 * identities are the active objects and are handed to the rights administration through the
 * selected-identifiers exchanger; new (File.New) and edit (Edit.EditEntry) ask for the names in
 * the names dialog and store them through the IAM manager, whose notice reloads the identity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.ActionModel;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.IdentityManagement.ClientInterfaces.ContentWorkItems;
using Torderel.Security.IdentityManagement.ClientInterfaces.ViewStateExchanger;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;
using Torderel.Security.IdentityManagement.Messages;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    [WorkItem(Id)]
    public sealed class TorderelIdentitiesWorkItem : ContentPageWorkItem, IMainWorkItem
    {
        public const string Id = "Torderel.Security.IdentityManagement.Presentation.IdentityLists.TorderelIdentitiesWorkItem";

        /// <summary>
        /// Starts empty, so editing is reported as not executable until a selection arrives;
        /// afterwards it holds the very list the view passed in.
        /// </summary>
        private IList<string> selectedIdentifiers = new List<string>();

        public override string ExecuteKey
        {
            get { return UIWorkItemEntryPoint.TorderelIdentitiesCommand; }
        }

        protected override string ViewId
        {
            get { return TorderelIdentitiesView.Id; }
        }

        /// <summary>
        /// Write-only: each set stores the flag in the state under its key, and nothing here reads
        /// it back.
        /// </summary>
        public bool ViewGroupField
        {
            set { this.State[StateKeys.ViewGroupField] = value; }
        }

        public bool EditSearch
        {
            set { this.State[StateKeys.EditSearch] = value; }
        }

        /// <summary>
        /// Looked up in the services on every use.
        /// </summary>
        private IIdentityManager IdentityService
        {
            get { return this.Services.Get<IIdentityManager>(true); }
        }

        /// <summary>
        /// The identifiers are stored before they are sent and activated, so that edit and its
        /// status see the current selection. Example: identifiers 7 and 12 with 40 visible rows
        /// give Identifiers "7;12" and RowCount "40". An empty selection gives an empty Identifiers
        /// value.
        /// </summary>
        public void ActivateSelectedObject(IList<string> selectedTorderelIdentities, int rowCount)
        {
            this.selectedIdentifiers = selectedTorderelIdentities;
            this.Services.Get<ISelectedIdentifiersExchanger>(true)
                .SendSelectedIdentifiers(IamTargetWorkItems.IdentityManagement, selectedTorderelIdentities);
            this.Activate("TorderelIdentity", new Dictionary<string, string> { { "Identifiers", string.Join(";", selectedTorderelIdentities) }, { "RowCount", rowCount.ToString() } });
        }

        /// <summary>
        /// Replaces the identity in the list, or adds it there.
        /// </summary>
        public void ReloadTorderelIdentity(string identifier)
        {
            // The identity is fetched fresh from the identity service before the list is touched.
            var identity = this.IdentityService.GetTorderelIdentity(new TorderelIdentityRequest { TorderelIdentityIdentifier = identifier }).TorderelIdentity;
            // The state list is copied into a new list, and that copy is written back. The state
            // entry must already hold the loaded identities: before the first load has bound them,
            // ToList throws on null.
            var identities = ((IEnumerable<TorderelIdentity>)this.State[StateKeys.TorderelIdentities]).ToList();
            // Only the first identity with a matching identifier is replaced. An identifier that
            // is not found, such as that of a newly added identity, is appended at the end.
            var index = identities.FindIndex(i => i.Identifier == identifier);
            if (index < 0)
            {
                identities.Add(identity);
            }
            else
            {
                identities[index] = identity;
            }
            this.State[StateKeys.TorderelIdentities] = identities;
        }

        [ActionTarget("File.New")]
        public void AddTorderelIdentity()
        {
            // The dialog opens with empty names. If it is cancelled, Saved stays false and nothing
            // is added.
            var dialog = this.RunNamesDialog(null, null);
            if (dialog.Saved)
            {
                // Only the names are set; no Identifier is given to the new identity here.
                this.IamManager.AddTorderelIdentity(new TorderelIdentity { Givenname = dialog.FirstName, Surname = dialog.LastName });
            }
        }

        [ActionTarget("Edit.EditEntry")]
        public void EditTorderelIdentity()
        {
            // Single throws unless exactly one identifier is selected, which is the same condition
            // QueryEditStatus reports. The dialog opens with the stored names.
            var identity = this.IdentityService.GetTorderelIdentity(new TorderelIdentityRequest { TorderelIdentityIdentifier = this.selectedIdentifiers.Single() }).TorderelIdentity;
            var dialog = this.RunNamesDialog(identity.Givenname, identity.Surname);
            if (dialog.Saved)
            {
                this.IamManager.SaveTorderelIdentity(new TorderelIdentity { Identifier = identity.Identifier, Givenname = dialog.FirstName, Surname = dialog.LastName });
            }
        }

        [ActionStatus("Edit.EditEntry")]
        public void QueryEditStatus(CommandStatusQueryResult status)
        {
            // Zero selected identities disable editing, and so do several.
            status.Executable = this.selectedIdentifiers.Count == 1;
        }

        public override object PrepareLoadDataAsync(CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken)
        {
            // The loading flag is raised before the load, and BindData lowers it again. The
            // returned null is ignored by LoadDataAsync.
            this.State[StateKeys.LoadingTorderelIdentitiesInProgress] = true;
            return null;
        }

        public override object LoadDataAsync(object promptUiBeforeLoadDataResult, CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken)
        {
            // The request sets no criteria, and the cancellation token is not observed.
            return this.IdentityService.GetTorderelIdentities(new GetTorderelIdentitiesRequest()).TorderelIdentities;
        }

        public override void BindData(object data)
        {
            // The identities are stored before the flag is cleared, so the data is already in the
            // state when loading is reported as finished.
            this.State[StateKeys.TorderelIdentities] = data;
            this.State[StateKeys.LoadingTorderelIdentitiesInProgress] = false;
        }

        public override string GetTitle()
        {
            return Resource.TorderelIdentitiesTitle;
        }
    }
}
