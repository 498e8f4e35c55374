/*
 * A page of the rights administration's main tab: it shows its view in the tab workspace
 * "tabWorkspacePolicy" when it runs, loads the policy overview and binds it into its State, where
 * its view takes it from.
 */
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
    public abstract class TabeWorkItem : UIWorkItem
    {
        /// <summary>
        /// The State key of the bound policy overview.
        /// </summary>
        public const string PolicyOverviewKey = "Torderel.Security.AccessManagement.PolicyOverview";

        private readonly string viewId;

        protected TabeWorkItem(string viewId)
        {
            this.viewId = viewId;
        }

        /// <summary>
        /// Whether the page is the one shown in the main tab.
        /// </summary>
        public bool IsSelected { get; set; }

        protected IPolicyAdministrationManager PolicyAdministrationManager { get; private set; }

        public void Init(IContext context)
        {
            this.PolicyAdministrationManager = this.Services.Get<IPolicyAdministrationManager>(true);
        }

        public object LoadDataAsync()
        {
            return this.PolicyAdministrationManager.GetPolicyOverview();
        }

        public void BindData(object data)
        {
            this.State[PolicyOverviewKey] = data;
        }

        /// <summary>
        /// Reloads the page after the resource's right was converted.
        /// </summary>
        public void InvalidRightVersionRepaired(string resourceId)
        {
            this.Reload();
        }

        /// <summary>
        /// Loads and binds the page anew from the service's current data.
        /// </summary>
        protected void Reload()
        {
            this.PolicyAdministrationManager.ClearCaches();
            this.BindData(this.LoadDataAsync());
        }

        protected override void OnRunStarted()
        {
            base.OnRunStarted();
            if (this.SmartParts[this.viewId] == null)
            {
                this.Workspaces["tabWorkspacePolicy"].Show(this.Services.Get<ISmartPartManager>(true).AddNewSmartPart(this.viewId, this.viewId, this));
            }
        }
    }
}
