/*
 * The resources page: the workplace's resources and the subjects holding a right on the selected one.
 */
using System.Collections.Generic;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
    public sealed class ResourceTabeWorkItem : TabeWorkItem
    {
        public ResourceTabeWorkItem()
            : base("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.ResourceTabeView")
        {
        }

        /// <summary>
        /// Reloads a bound page after identities or groups it shows have changed (group events name
        /// no identities, so the list may be empty).
        /// </summary>
        public void RefreshView(IList<string> changedTorderelIdentities)
        {
            if (this.State[PolicyOverviewKey] != null)
            {
                this.BindData(this.LoadDataAsync());
            }
        }
    }
}
