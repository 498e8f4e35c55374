/*
 * The main tab's commands: View.Refresh reloads the shown page through the tab's context, which
 * SetActiveContext hands over; the users page's commands change its selected right and its
 * restriction values through the main work item, and are executable only while that page is shown.
 */
using System.Collections.Generic;
using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.ActionModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow.ActionContextHandler
{
    /// <summary>
    /// Commands reach this handler by the names in its ActionTarget and ActionStatus attributes;
    /// each users-page command forwards to one MainWorkItem method.
    /// </summary>
    [ActionContext("ContextContent")]
    public sealed class MainActionContextHandler : IActionContextAwareHandler
    {
        /// <summary>
        /// Null until SetActiveContext runs, so View.Refresh before that throws
        /// NullReferenceException.
        /// </summary>
        private IContext ownContext;

        /// <summary>
        /// Resolves to the MainWorkItem instance, which registers itself as IMainWorkItem in Items
        /// during Init before it creates this handler there.
        /// </summary>
        [Dependency]
        public IMainWorkItem MainWorkItem { get; set; }

        /// <summary>
        /// Its State holds the selected tab header, which MainWorkItem writes in Show and
        /// SetSelectedTabe.
        /// </summary>
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        [ActionTarget("View.Refresh")]
        public void OnRefresh()
        {
            // Reloads whatever page the context currently shows, not only the users page.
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
            // Same path as OnPermit, but MainWorkItem passes true here to request a restricted
            // permit.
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

        /// <summary>
        /// The users page's commands are executable only while that page is the one shown.
        /// </summary>
        [ActionStatus("Rights.Permit")]
        [ActionStatus("Rights.RestrictedPermit")]
        [ActionStatus("Rights.Deny")]
        [ActionStatus("Rights.RemovePermit")]
        [ActionStatus("Rights.RemoveDeny")]
        [ActionStatus("Rights.RemoveAll")]
        [ActionStatus("Ordinal.New")]
        [ActionStatus("Ordinal.Change")]
        [ActionStatus("Ordinal.Delete")]
        public void OnUserTabeStatus(CommandStatusQueryResult status)
        {
            // Visible on every page; only Executable depends on the selected tab.
            status.Visible = true;
            // The static Equals also copes with a null State entry, giving false before any tab
            // has been recorded. For example, after SetSelectedTabe(Common.Header_RessourcenTabe)
            // the entry holds the resource header, so all nine commands are disabled.
            status.Executable = Equals(this.WorkItem.State["Torderel.Security.AccessManagement.SelectedTabe"], Common.Header_UserTabe);
        }

        /// <summary>
        /// Active object contexts are ignored.
        /// </summary>
        public void SetActionObjectContext(IList<IActiveObjectContext> activeObjectContexts)
        {
        }

        public void SetActiveContext(IContext context)
        {
            // MainWorkItem calls this once, right after it adds the handler to Items.
            this.ownContext = context;
        }
    }
}
