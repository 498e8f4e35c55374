/*
 * The identity-management plug-in's start: the host executes its commands here. The groups command
 * opens the TORDEREL groups tab through the object provider manager; the read-only groups command
 * shows the TORDEREL groups of the logged-on user's identity in the read-only groups dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Security;
using Torderel.Framework.ServiceModel;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;

namespace Torderel.Security.IdentityManagement.Presentation
{
    public sealed class UIWorkItemEntryPoint : UIWorkItem, IUIWorkItemEntryPoint
    {
        public const string TorderelGroupsCommand = "Torderel.Security.IdentityManagement.TorderelGroups";

        public const string ShowGroupsReadOnlyCommand = "Torderel.Security.IdentityManagement.ShowGroupsReadOnly";

        [ServiceDependency]
        public IObjectProviderManager ObjectProviderManager { get; set; }

        public void Execute(string command, object[] parameters)
        {
            if (command == TorderelGroupsCommand)
            {
                this.ObjectProviderManager.RunObject(TorderelGroupsCommand);
            }
            else if (command == ShowGroupsReadOnlyCommand)
            {
                var identity = ((TorderelPrincipal)Thread.CurrentPrincipal).TorderelId;
                var dialog = this.WorkItems.AddNew<ShowGroupsReadOnlyWorkItem>();
                dialog.State[StateKeys.ShowGroupsReadOnlyWorkItemGroups] = this.Services.Get<IIamManager>(true).GetTorderelGroups().Where(group => group.Members.Contains(identity)).ToList<BaseIdentity>();
                dialog.State[StateKeys.ShowGroupsReadOnlyWorkItemVisibleAttributes] = new List<IdentityAttributeInfo>
                {
                    new IdentityAttributeInfo { Name = "name", Alias = Resource.GroupName },
                    new IdentityAttributeInfo { Name = "description", Alias = Resource.Description }
                };
                dialog.Run();
                dialog.Terminate();
            }
        }

        public ISmartPart GetNaviSmartPart(string key) => null;

        public void Init(IList<Prerequisite> prerequisites)
        {
        }

        public bool IsNaviAvailable(string key) => false;

        public object Request(string requestKey, string objectKey, object[] customParameters) => null;
    }
}
