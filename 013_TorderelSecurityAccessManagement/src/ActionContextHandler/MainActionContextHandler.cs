/*
 * The main tab's commands: View.Refresh reloads the shown page through the tab's context, which
 * SetActiveContext hands over.
 */
using System.Collections.Generic;
using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.ActionModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow.ActionContextHandler
{
    [ActionContext("ContextContent")]
    public sealed class MainActionContextHandler : IActionContextAwareHandler
    {
        private IContext ownContext;

        [ActionTarget("View.Refresh")]
        public void OnRefresh()
        {
            this.ownContext.RefreshData();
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
