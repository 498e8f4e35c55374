/*
 * Runs the tab work item for the role's change history. When it starts, it looks up the view smart
 * part registered for this work item and stores it in SmartPart. It adds a new one only if that
 * lookup returns null. The parent details work item creates this item once and calls Run on every
 * Show. It then writes the history table into this item's State under the history key.
 */
namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow.QuickInfos
{
    using Torderel.Framework.PresentationModel;
    using Torderel.Framework.PresentationModel.SmartParts;
    using Torderel.Framework.ServiceModel;
    using Torderel.Framework.WorkItemModel;

    /// <summary>
    /// Represent Subworkitem of TorderelRoleDetailsWorkItem which handles the History SmartPart for PolicyAdministration
    /// </summary>
    [WorkItem("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.RoleDetailsHistoryWorkItem")]
    public sealed class TorderelRoleDetailsHistoryWorkItem : UIWorkItem
    {
        /// <summary>
        /// Gets the smart part.
        /// </summary>
        public ISmartPart SmartPart { get; private set; }

        /// <summary>
        /// Gets or sets the smart part manager.
        /// </summary>
        [ServiceDependency]
        public ISmartPartManager SmartPartManager { get; set; }

        /// <summary>
        /// Called if work item has been started
        /// </summary>
        protected override void OnRunStarted()
        {
            base.OnRunStarted();

            // The same view name is used for the lookup and for both name arguments of
            // AddNewSmartPart, so a later Run searches under the name the part was added with.
            this.SmartPart = this.SmartPartManager.GetSmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.TorderelRoleDetailsHistoryView", this) ??
                             this.SmartPartManager.AddNewSmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.TorderelRoleDetailsHistoryView", "Torderel.Security.AccessManagement.PolicyAdministration.Presentation.TorderelRoleDetailsHistoryView", this);
        }
    }
}
