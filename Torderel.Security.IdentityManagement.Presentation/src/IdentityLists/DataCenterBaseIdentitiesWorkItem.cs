/*
 * The data-centre users, a content page: they are loaded from the IAM manager, with the names of
 * the TORDEREL identities linked to them, into the state the list's controller reads.
 */
using System.Threading;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.IdentityManagement.Globals;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    /// <summary>
    /// Registered under its own Id constant; the inherited Show adds the view named by ViewId, so
    /// that view's constructor and the controller it creates read what this page puts into the
    /// state.
    /// </summary>
    [WorkItem(Id)]
    public sealed class DataCenterBaseIdentitiesWorkItem : BaseIdentitiesWorkItem
    {
        public const string Id = "Torderel.Security.IdentityManagement.Presentation.IdentityLists.DataCenterBaseIdentitiesWorkItem";

        public override string ExecuteKey
        {
            get { return UIWorkItemEntryPoint.DataCenterBaseIdentitiesCommand; }
        }

        protected override string ViewId
        {
            get { return DataCenterBaseIdentitiesView.Id; }
        }

        /// <summary>
        /// Each read builds a fresh identifier that carries only the DataCenter provider type.
        /// </summary>
        protected override ProviderIdentifier NewAccountProvider
        {
            get { return new ProviderIdentifier { ProviderType = ProviderType.DataCenter }; }
        }

        /// <summary>
        /// The prepare result, the company structures and the cancellation token are all ignored,
        /// so a cancelled load still runs this call to its end; the IAM manager's result is
        /// returned unchanged.
        /// </summary>
        public override object LoadDataAsync(object promptUiBeforeLoadDataResult, CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken)
        {
            return this.IamManager.GetDataCenterBaseIdentities();
        }

        /// <summary>
        /// The loaded object is stored without a cast or check, so the value under the data-centre
        /// list's data key is whatever GetDataCenterBaseIdentities returned.
        /// </summary>
        public override void BindData(object data)
        {
            this.State[StateKeys.DataCenterBaseIdentitiesList.Data] = data;
        }

        public override string GetTitle()
        {
            return Resource.DataCenterBaseIdentitiesTitle;
        }
    }
}
