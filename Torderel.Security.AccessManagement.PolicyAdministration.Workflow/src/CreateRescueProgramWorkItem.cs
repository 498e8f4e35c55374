/*
 * Creates the rescue (emergency) program that the main tab offers, of the running workplace's
 * version, through the policy administration service.
 */
using Torderel.Framework;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
    public sealed class CreateRescueProgramWorkItem : WorkItem
    {
        protected override void OnRunStarted()
        {
            this.Services.Get<IPolicyAdministrationManager>(true).CreateRescueProgram(NukoBase.NukoVersion);
            this.Terminate();
        }
    }
}
