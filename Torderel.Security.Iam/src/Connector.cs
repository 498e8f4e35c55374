/*
 * Hosts a single framework App instance and hands out services resolved from its root work item,
 * caching each one after the first successful lookup. Initialize starts the App only once, and
 * Cleanup ends it and clears the reference and the cached services. Every getter calls Initialize
 * itself. Before resolving the authorization manager, that getter makes sure a
 * policy-management plug-in is registered and active.
 */
using System;

using Torderel.ConfigDB;
using Torderel.Framework.Security.Authorization;
using Torderel.Framework;
using Torderel.Framework.ConfigurationModel;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.Environment;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.Security;
using Torderel.Framework.UIContext;


namespace Torderel.Security.Iam
{
	/// <summary>
	/// Provides access to framework services.
	/// </summary>
	/// <remarks>
	/// Hosts a framework application and provides services, which are retrieved from it.
	/// </remarks>
	public class Connector
	{
        /// <summary>
        /// Null until Initialize runs, and set back to null by Cleanup.
        /// </summary>
        private App dflApp;
        private IIamClaimService claimService;
		private IAuthorizationManager authorizationManager;
        private IConfigDBManager configDBManager;

        public void Initialize()
        {
            // Repeated calls leave a running App untouched.
            if (dflApp == null)
            {
                this.dflApp = new App();
                // The configuration profile is assigned before BeginRun starts the App.
                this.dflApp.ConfigurationProfile = new AppConfigProfile();

                this.dflApp.BeginRun();
            }
        }

        public void Cleanup()
        {
            if (null != dflApp)
            {
                dflApp.EndRun();
                // Clearing the reference lets a later Initialize start a fresh App, whose services
                // are looked up again.
                dflApp = null;
                this.claimService = null;
                this.authorizationManager = null;
                this.configDBManager = null;
            }
        }

        public App DflApp => dflApp;


        public IIamClaimService ClaimService
        {
            get
            {
                this.Initialize();
                if (claimService == null)
                    claimService =
                        this.DflApp.RootWorkItem.Services.Get<IIamClaimService>(true);
                return claimService;
            }
        }

        /// <summary>
        /// Gets the authorization service.
        /// </summary>
        /// <value>The authorization service.</value>
        public IAuthorizationManager AuthorizationManager
        {
            get
            {
                this.Initialize();
                // Only a non-null manager is cached. A null result is looked up again on the next
                // read.
                if (this.authorizationManager != null)
                {
                    return this.authorizationManager;
                }
                string pluginName = "Torderel.Security.AccessManagement.PolicyManagement";

                // Load plug-in Torderel.Security.AccessManagement.PolicyManagement
                IPlugInManager plugInManager =
                    this.DflApp.RootWorkItem.RootWorkItem.Services.Get<IPlugInManager>();
                // Without a plug-in manager the getter returns the current value, which is null at
                // this point.
                if (null == plugInManager)
                {
                    return this.authorizationManager;
                }
                bool isDefined = false;
                if (!plugInManager.IsPlugInLoaded(pluginName))
                {
                    // Load from environment, if plug-in is installed
                    IEnvironmentManager envManager =
                        this.DflApp.RootWorkItem.RootWorkItem.Services.Get<IEnvironmentManager>();
                    if (null != envManager)
                    {
                        IComponent component =
                            envManager.GetComponent("B0000476");
                        // The plug-in is registered from the component's ProgPath only when that
                        // component reports a successful installation. Otherwise isDefined stays
                        // false and null is returned.
                        if (component.IsSuccessfullyInstalled())
                        {
                            IPlugInInfo info =
                                new ComponentPlugIn(pluginName, pluginName,
                                                    component.ProgPath,
                                                    "Torderel.Framework.ConfigurationModel" +
                                                    ".XmlConfigProfile",
                                                    "Torderel.Security.AccessManagement." +
                                                    "PolicyManagement.Config");
                            // Add to plug-ins only, if not already loaded
                            if (!plugInManager.PlugIns.Contains(info.PlugInName))
                            {
                                // When an entry with this name is already listed, registration is
                                // skipped but the plug-in still counts as defined.
                                plugInManager.PlugIns.Add(info, new PolicyList[] { });
                            }
                            isDefined = true;
                        }
                    }
                }
                else
                {
                    isDefined = true;
                }
                if (isDefined)
                {
                    if (!plugInManager.IsPlugInActive(pluginName))
                    {
                        // ActivatePlugIns is called without naming this plug-in, and only when it
                        // is not yet active.
                        plugInManager.ActivatePlugIns();
                    }
                    // Get authorization service
                    this.authorizationManager =
                        this.DflApp.RootWorkItem.RootWorkItem.Services
                            .Get<IAuthorizationManager>();
                }
                // Null when the plug-in could be neither found nor registered.
                return this.authorizationManager;
            }
        }

        /// <summary>
        /// Gets the Dataservices' configuration manager.
        /// </summary>
        /// <value>The Dataservices' configuration manager.</value>
        public IConfigDBManager ConfigDbManager
        {
            get
            {
                // Starting the App here lets this getter be the first call made on a new
                // Connector.
                this.Initialize();
                if (configDBManager == null)
                    configDBManager =
                        this.DflApp.RootWorkItem.Services.Get<IConfigDBManager>(true);
                return configDBManager;
            }
        }
    }
}
