/*
 * Gives the read-only groups view its data from the work item's state: the groups and the
 * attributes of them that are shown.
 */
using System.Collections.Generic;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.StateModel;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;

namespace Torderel.Security.IdentityManagement.Presentation
{
    public class ReadonlyGroupsController : Controller
    {
        [State(StateKeys.ShowGroupsReadOnlyWorkItemGroups)]
        public IList<BaseIdentity> Groups { get; set; }

        [State(StateKeys.ShowGroupsReadOnlyWorkItemVisibleAttributes)]
        public IList<IdentityAttributeInfo> VisibleAttributes { get; set; }
    }
}
