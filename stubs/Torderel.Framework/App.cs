/*
 * Stand-in for the host framework's application: BeginRun reads the host's settings file, logs its
 * user on and builds the root work item that carries the host's services and workspaces; EndRun
 * ends it.
 */
using System;
using System.IO;
using System.Threading;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.ConfigDB;
using Torderel.Framework.ActionModel;
using Torderel.Framework.ConfigurationModel;
using Torderel.Framework.Environment;
using Torderel.Framework.Host;
using Torderel.Framework.Messages;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.CommandBars;
using Torderel.Framework.PresentationModel.Duration;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.RemoteServiceModel;
using Torderel.Framework.Security;
using Torderel.Framework.Security.Authorization;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.SettingsModel;
using Torderel.Framework.ResourceDataModel;
using Torderel.Framework.Validation;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework
{
    public class App
    {
        /// <summary>
        /// The host's settings file; by default Security.config.xml beside the program.
        /// </summary>
        public string ConfigurationFile { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Security.config.xml");

        /// <summary>
        /// The application's configuration profile, given before BeginRun.
        /// </summary>
        public AppConfigProfile ConfigurationProfile { get; set; }

        public WorkItem RootWorkItem { get; private set; }

        public void BeginRun()
        {
            var root = new UIWorkItem { ID = "RootWorkItem" };
            var actionManager = new ActionManager();
            var contextMasterService = new ContextMasterService();
            root.Services.Add(actionManager);
            root.Services.Add<IActionManager>(actionManager);
            root.Services.Add<ICommandBarManager>(new CommandBarManager(actionManager));
            root.Services.Add(contextMasterService);
            root.Services.Add<IContextMasterService>(contextMasterService);
            root.Services.Add<IObjectProviderManager>(new ObjectProviderManager(root));
            var quickInfoManager = new QuickInfoManager(root);
            root.Services.Add(quickInfoManager);
            root.Services.Add<IQuickInfoManager>(quickInfoManager);
            root.Services.Add(new ContextLinkManager(root));
            root.Services.Add<ITypeCatalog>(new TypeCatalog());
            root.Services.Add<ISmartPartManager>(new SmartPartManager());
            root.Services.Add<IWorkspaceManager>(new WorkspaceManager());
            root.Services.Add<IDurationService>(new DurationService());
            root.Services.Add<IMessageManager>(new MessageManager());
            root.Services.Add<IPlugInManager>(new PlugInManager(root));
            var configuration = new XmlConfigurationManager(this.ConfigurationFile);
            root.Services.Add<IConfigurationManager>(configuration);
            root.Services.Add<IConfigDBManager>(configuration);
            root.Services.Add<IEnvironmentManager>(configuration);
            root.Services.Add<IIamClaimService>(new IamClaimService());
            root.Services.Add<IAuthorizationService>(new AuthorizationService(configuration));
            root.Services.Add<ISettingsManager>(new SettingsManager(configuration.GetSetting("SettingsDirectory") ?? "Settings"));
            root.Services.Add<IValidationManager>(new ValidationManager());
            root.Services.Add<IWorkItemManager>(new WorkItemManager());
            root.Services.Add<IResourceDataManager>(new ResourceDataManager());
            root.Services.Add<IRestClientFactory>(new RestClientFactory(configuration));
            Thread.CurrentPrincipal = new TorderelPrincipal(configuration.GetSetting("Users/User[Name=/*/LogOnUser]/DisplayName"))
            {
                TorderelId = configuration.GetSetting("LogOnUser"),
                GivenName = configuration.GetSetting("Users/User[Name=/*/LogOnUser]/GivenName"),
                SurName = configuration.GetSetting("Users/User[Name=/*/LogOnUser]/SurName"),
                IamRole = (IamRole)Enum.Parse(typeof(IamRole), configuration.GetSetting("Users/User[Name=/*/LogOnUser]/IamRoles") ?? "None"),
                WindowsProvider = configuration.GetSetting("Users/User[Name=/*/LogOnUser]/WindowsProvider")
            };
            this.RootWorkItem = root;
        }

        public void EndRun()
        {
            this.RootWorkItem?.Terminate();
            this.RootWorkItem = null;
        }
    }
}
