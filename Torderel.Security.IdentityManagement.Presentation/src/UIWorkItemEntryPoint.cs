/*
 * The identity-management plug-in's start: the host executes its commands here. The groups command
 * opens the TORDEREL groups tab through the object provider manager, as do the commands of the lists
 * (TORDEREL identities, base identities, data-centre users, administration history); the read-only
 * groups command shows the TORDEREL groups of the logged-on user's identity in the read-only groups
 * dialog; the Windows-network command edits an identity's (by default the logged-on user's)
 * directory account in the identity editor; the options command opens the options page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.Security;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.ServiceModel;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;

namespace Torderel.Security.IdentityManagement.Presentation
{
    public sealed class UIWorkItemEntryPoint : UIWorkItem, IUIWorkItemEntryPoint
    {
        public const string TorderelGroupsCommand = "Torderel.Security.IdentityManagement.TorderelGroups";

        public const string ShowGroupsReadOnlyCommand = "Torderel.Security.IdentityManagement.ShowGroupsReadOnly";

        public const string TorderelIdentitiesCommand = "Torderel.Security.IdentityManagement.TorderelIdentities";

        public const string BaseIdentitiesCommand = "Torderel.Security.IdentityManagement.BaseIdentities";

        public const string DataCenterBaseIdentitiesCommand = "Torderel.Security.IdentityManagement.DataCenterBaseIdentities";

        public const string AdminProtocolCommand = "Torderel.Security.IdentityManagement.AdminProtocol";

        public const string WindowsNetworkIdentityCommand = "Torderel.Security.IdentityManagement.WindowsNetworkIdentity";

        public const string OptionsCommand = "Torderel.Security.IdentityManagement.Options";

        [ServiceDependency]
        public IObjectProviderManager ObjectProviderManager { get; set; }

        public void Execute(string command, object[] parameters)
        {
            if (command == TorderelGroupsCommand || command == TorderelIdentitiesCommand || command == BaseIdentitiesCommand || command == DataCenterBaseIdentitiesCommand || command == AdminProtocolCommand)
            {
                this.ObjectProviderManager.RunObject(command);
            }
            else if (command == WindowsNetworkIdentityCommand)
            {
                var editor = this.WorkItems.AddNew<IdentityEditorWorkItem>();
                editor.TorderelIdentityIdentifier = parameters?.FirstOrDefault() as string ?? ((TorderelPrincipal)Thread.CurrentPrincipal).TorderelId;
                editor.ProviderType = ProviderType.WINDOWSNETWORK;
                editor.Run();
                editor.Terminate();
            }
            else if (command == OptionsCommand)
            {
                var options = this.WorkItems.AddNew<OptionsWorkItem>();
                options.Run();
                options.Terminate();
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
    }
}
