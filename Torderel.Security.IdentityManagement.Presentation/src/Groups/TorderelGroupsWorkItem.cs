/*
 * The TORDEREL groups tab, a content page of the workplace. Init gives the controller the IAM
 * manager; Show builds the controller and the groups view; the groups are loaded off the user
 * interface thread and bound into the state the controller reads. The page's commands (new, edit,
 * delete, print) are this work item's action targets, open to users with the group management
 * role; new and edit run the group dialog, which saves through the IAM manager, whose events then
 * update the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.ActionModel;
using Torderel.Framework.EventModel;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.Iam.InternalContracts.Properties;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;
using Torderel.Security.IdentityManagement.Presentation.IdentityLists;

namespace Torderel.Security.IdentityManagement.Presentation.Groups
{
    /// <summary>
    /// Registered under its full type name.
    /// </summary>
    [WorkItem("Torderel.Security.IdentityManagement.Presentation.Groups.TorderelGroupsWorkItem")]
    public sealed class TorderelGroupsWorkItem : ContentPageWorkItem, ITorderelGroupsWorkItem
    {
        /// <summary>
        /// Set in Init and registered as a dependency there, so the controller built in Show shares
        /// the same manager.
        /// </summary>
        private IIamManager iamManager;

        /// <summary>
        /// Raised by SetSelectedTorderelGroup with the newly selected identifier.
        /// </summary>
        public event EventHandler<Guid> OnSelectedGroupIdentifierChanged;

        /// <summary>
        /// Published with work item scope, so only subscribers inside this work item receive it
        /// when Print raises it.
        /// </summary>
        [EventPublication("Torderel.Security.IdentityManagement.TorderelGroupsView.PrintGroups", PublicationScope.WorkItem)]
        public event EventHandler PrintGroups;

        /// <summary>
        /// Stays Guid.Empty until a row is selected; while it is empty, Edit and Delete are not
        /// executable.
        /// </summary>
        public Guid SelectedGroupIdentifier { get; private set; }

        /// <summary>
        /// If BindData has not filled the state yet, the groups are fetched synchronously and
        /// cached there. Later reads return that cache until BindData replaces it.
        /// </summary>
        public IEnumerable<TorderelGroup> TorderelGroups
        {
            get
            {
                if (this.State[StateKeys.TorderelGroups.List] == null)
                {
                    this.State[StateKeys.TorderelGroups.List] = this.iamManager.GetTorderelGroups();
                }
                return (IEnumerable<TorderelGroup>)this.State[StateKeys.TorderelGroups.List];
            }
        }

        public override string ExecuteKey
        {
            get { return UIWorkItemEntryPoint.TorderelGroupsCommand; }
        }

        protected override string ViewId
        {
            get { return "Torderel.Security.IdentityManagement.Presentation.TorderelGroupsView"; }
        }

        /// <summary>
        /// Unknown roles count as None, so a user without known roles gets all group commands
        /// disabled.
        /// </summary>
        private bool IsGroupManager
        {
            get { return Utils.GetIamRole(false).Effective().HasFlag(IamRole.TorderelGroupManagement); }
        }

        [ActionTarget("File.New")]
        public void AddGroup()
        {
            this.RunGroupDialog(null);
        }

        [ActionTarget("Edit.EditEntry")]
        public void EditSelectedGroup()
        {
            // The Guid is turned into its default text form (lower-case hex in hyphenated groups)
            // before EditGroup compares it with the identifiers by exact string equality.
            this.EditGroup(this.SelectedGroupIdentifier.ToString());
        }

        public void EditGroup(string identifier)
        {
            // This fetches a fresh list from the manager instead of reading the cached state.
            // Single throws unless exactly one group has the identifier.
            this.RunGroupDialog(this.iamManager.GetTorderelGroups().Single(group => group.Identifier == identifier));
        }

        [ActionTarget("Torderel.Security.IdentityManagement.DeleteTorderelGroup")]
        public void DeleteGroup()
        {
            // Deletes at once, with no confirmation and no dialog.
            this.iamManager.DeleteTorderelGroup(this.SelectedGroupIdentifier.ToString());
        }

        [ActionTarget("File.Print")]
        public void Print()
        {
            this.PrintGroups?.Invoke(this, EventArgs.Empty);
        }

        [ActionStatus("File.New")]
        public void QueryAddStatus(CommandStatusQueryResult status)
        {
            status.Executable = this.IsGroupManager;
        }

        [ActionStatus("Edit.EditEntry")]
        [ActionStatus("Torderel.Security.IdentityManagement.DeleteTorderelGroup")]
        public void QuerySelectedGroupStatus(CommandStatusQueryResult status)
        {
            // Both are needed: the group management role and a selected row.
            status.Executable = this.IsGroupManager && this.SelectedGroupIdentifier != Guid.Empty;
        }

        /// <summary>
        /// The selection is stored before the event is raised and before QueryStatus runs, so
        /// listeners and the Edit and Delete status checks all see the new identifier.
        /// </summary>
        public void SetSelectedTorderelGroup(Guid torderelGroupIdentifier, int rowCount)
        {
            this.SelectedGroupIdentifier = torderelGroupIdentifier;
            this.OnSelectedGroupIdentifierChanged?.Invoke(this, torderelGroupIdentifier);
            this.Services.Get<IActionManager>(true).QueryStatus();
        }

        public override void Init(IContext context)
        {
            base.Init(context);
            this.iamManager = this.Services.Get<IIamManager>(true);
            // Init runs before Show, so the manager is registered by the time the controller is
            // built and can receive it.
            this.Items.RegisterDependency(typeof(IIamManager), null, this.iamManager);
        }

        public override void Show(string workspaceKey)
        {
            // The controller is built and registered before base.Show, so it exists before the
            // groups view is built and can receive it.
            this.Items.RegisterDependency(typeof(TorderelGroupsController), null, this.Items.AddNew<TorderelGroupsController>());
            base.Show(workspaceKey);
        }

        public override object LoadDataAsync(object promptUiBeforeLoadDataResult, CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken)
        {
            return this.iamManager.GetTorderelGroups();
        }

        public override void BindData(object data)
        {
            // Replaces any list that the TorderelGroups getter cached earlier.
            this.State[StateKeys.TorderelGroups.List] = data;
        }

        public override string GetTitle()
        {
            return Resources.TorderelGroupsTabTitle;
        }

        private void RunGroupDialog(TorderelGroup torderelGroup)
        {
            // A child work item; its state is set before Run, so the dialog view receives the
            // group, or null for a new one, through its [State] property.
            var dialog = this.WorkItems.AddNew<TorderelGroupWorkItem>();
            dialog.State[StateKeys.TorderelGroup] = torderelGroup;
            dialog.Run();
            // Terminate follows Run directly, so the dialog's work item is discarded as soon as
            // Run returns.
            dialog.Terminate();
        }
    }
}
