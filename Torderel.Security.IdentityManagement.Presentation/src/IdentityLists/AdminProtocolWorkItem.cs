/*
 * The administration history, a content page: its entries are loaded from the IAM manager as a
 * DataSet into the state the controller reads; the grouping and hidden-search flags live in the
 * state; opening an entry makes it (its values by column) the active object. Refresh
 * (View.Refresh) loads the entries again, print (File.Print) has the view print them, Close closes
 * the page.
 */
using System;
using System.Linq;
using System.Threading;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.ActionModel;
using Torderel.Framework.EventModel;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.Globals;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    [WorkItem(Id)]
    public sealed class AdminProtocolWorkItem : ContentPageWorkItem, IAdminProtocolWorkItem
    {
        public const string Id = "Torderel.Security.IdentityManagement.Presentation.IdentityLists.AdminProtocolWorkItem";

        public const string PrintTopic = "Torderel.Security.IdentityManagement.AdminProtocolView.Print";

        [EventPublication(PrintTopic, PublicationScope.WorkItem)]
        public event EventHandler Print;

        public override string ExecuteKey
        {
            get { return UIWorkItemEntryPoint.AdminProtocolCommand; }
        }

        protected override string ViewId
        {
            get { return AdminProtocolView.Id; }
        }

        public bool EditSearch
        {
            get { return (bool?)this.State[StateKeys.EditSearch] ?? false; }
            set { this.State[StateKeys.EditSearch] = value; }
        }

        public bool ViewGroupField
        {
            get { return (bool?)this.State[StateKeys.ViewGroupField] ?? false; }
            set { this.State[StateKeys.ViewGroupField] = value; }
        }

        [ActionTarget("View.Refresh")]
        public void Refresh()
        {
            this.Context.RefreshData();
        }

        [ActionTarget("File.Print")]
        public void RaisePrintEvent()
        {
            this.Print?.Invoke(this, EventArgs.Empty);
        }

        public void Close()
        {
            this.Services.Get<IContextMasterService>(true).RemoveContext(this.Context);
        }

        public void ActivateSelectedObject()
        {
            this.Activate("AdminProtocolEntry", this.Items.OfType<AdminProtocolView>().Single().SelectedEntry);
        }

        public override object LoadDataAsync(object promptUiBeforeLoadDataResult, CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken)
        {
            return this.IamManager.GetHistoryEntries();
        }

        public override void BindData(object data)
        {
            this.State[StateKeys.HistoryEntriesLoaded] = data;
        }

        public override string GetTitle()
        {
            return Resource.AdminProtocolTitle;
        }
    }
}
