/*
 * The main tab's commands: View.Refresh reloads the shown page through the tab's context, which
 * SetActiveContext hands over; the users page's commands change its selected right and its
 * restriction values through the main work item.
 */
using System.Collections.Generic;
using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.ActionModel;
using Torderel.Framework.ObjectBuilder;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow.ActionContextHandler
{
    [ActionContext("ContextContent")]
    public sealed class MainActionContextHandler : IActionContextAwareHandler
    {
        private IContext ownContext;

        [Dependency]
        public IMainWorkItem MainWorkItem { get; set; }

        [ActionTarget("View.Refresh")]
        public void OnRefresh()
        {
            this.ownContext.RefreshData();
        }

        [ActionTarget("Rights.Permit")]
        public void OnPermit()
        {
            this.MainWorkItem.UserTabeResourcePermit();
        }

        [ActionTarget("Rights.RestrictedPermit")]
        public void OnRestrictedPermit()
        {
            this.MainWorkItem.UserTabeResourceRestrictedPermit();
        }

        [ActionTarget("Rights.Deny")]
        public void OnDeny()
        {
            this.MainWorkItem.UserTabeResourceDeny();
        }

        [ActionTarget("Rights.RemovePermit")]
        public void OnRemovePermit()
        {
            this.MainWorkItem.UserTabeResourceRemovePermit();
        }

        [ActionTarget("Rights.RemoveDeny")]
        public void OnRemoveDeny()
        {
            this.MainWorkItem.UserTabeResourceRemoveDeny();
        }

        [ActionTarget("Rights.RemoveAll")]
        public void OnRemoveAll()
        {
            this.MainWorkItem.UserTabeResourceRemoveAll();
        }

        [ActionTarget("Ordinal.New")]
        public void OnNewOrdinalEntry()
        {
            this.MainWorkItem.UserTabeOrdinalEntryNew();
        }

        [ActionTarget("Ordinal.Change")]
        public void OnChangeOrdinalEntry()
        {
            this.MainWorkItem.UserTabeOrdinalEntryChange();
        }

        [ActionTarget("Ordinal.Delete")]
        public void OnDeleteOrdinalEntry()
        {
            this.MainWorkItem.UserTabeOrdinalEntryDelete();
        }

        public void SetActionObjectContext(IList<IActiveObjectContext> activeObjectContexts)
        {
        }

        public void SetActiveContext(IContext context)
        {
            this.ownContext = context;
        }
    }
}
