/*
 * The resources page: the workplace's resources and the subjects holding a right on the selected one.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
    public sealed class ResourceTabeWorkItem : TabeWorkItem
    {
        public ResourceTabeWorkItem()
            : base("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.ResourceTabeView")
        {
        }

        /// <summary>
        /// Reloads a bound page when identities it shows have changed.
        /// </summary>
        public void RefreshView(IList<string> changedTorderelIdentities)
        {
            if (changedTorderelIdentities.Any() && this.State[PolicyOverviewKey] != null)
            {
                this.BindData(this.LoadDataAsync());
            }
        }
    }
}
