/*
 * The accounts at the identity service's providers, a content page: the providers are put into
 * the state before the list's controller is built (it adds their own columns), the accounts are
 * loaded per provider from the IAM manager; a new account is added at the first provider.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    [WorkItem(Id)]
    public sealed class ProviderBaseIdentitiesWorkItem : BaseIdentitiesWorkItem
    {
        public const string Id = "Torderel.Security.IdentityManagement.Presentation.IdentityLists.ProviderBaseIdentitiesWorkItem";

        private IList<IdentityProviderInfo> providers;

        public override string ExecuteKey
        {
            get { return UIWorkItemEntryPoint.BaseIdentitiesCommand; }
        }

        protected override string ViewId
        {
            get { return ProviderBaseIdentitiesView.Id; }
        }

        protected override ProviderIdentifier NewAccountProvider
        {
            get { return this.providers[0].ProviderIdentifier; }
        }

        public override void Show(string workspaceKey)
        {
            this.providers = this.Services.Get<IIdentityManager>(true).GetProviderInfos().IdentityProviderInfos.ToList();
            this.State[StateKeys.LoadedProviders] = this.providers;
            base.Show(workspaceKey);
        }

        public override object LoadDataAsync(object promptUiBeforeLoadDataResult, CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken)
        {
            return this.providers.SelectMany(this.IamManager.GetBaseIdentities).ToList();
        }

        public override void BindData(object data)
        {
            this.State[StateKeys.BaseIdentities] = data;
        }

        public override string GetTitle()
        {
            return Resource.BaseIdentitiesTitle;
        }
    }
}
