/*
 * Started by the command "…PolicyQuickInfoPage": has the host show the quick info of the role
 * active on the rights administration's page; the quick info then follows the selected role.
 */
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
    [WorkItem("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.QuickInfoStarterWorkItem")]
    public sealed class QuickInfoStarterWorkItem : WorkItem
    {
        [ServiceDependency]
        public IQuickInfoManager QuickInfoManager { get; set; }

        protected override void OnRunStarted()
        {
            base.OnRunStarted();
            this.QuickInfoManager.ShowQuickInfo();
        }
    }
}
