/*
 * The UI work item that the workplace runs for the rights tool and sends commands to. OnRunStarted
 * resolves the configuration manager, creates an IamEnvironment from it, fetches the object
 * provider and policy managers, and then loads and activates the business-logic plug-in. Execute
 * relies on those fields, so commands are meaningful only after the run has started. Execute maps
 * command strings either to opening the main view behind an online check or to opening the
 * quick-info view. The navigation and request hooks answer with false or null for every key.
 */
#region Using Directives

#endregion

namespace Torderel.Security.AccessManagement.PolicyAdministration.DapEntryPlugIn
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Torderel.Arbeitsplatz.Core.PlugInInterfaces;
    using Torderel.Arbeitsplatz.Core.PlugIns;
    using Torderel.ConfigDB;
    using Torderel.Framework.Collections;
    using Torderel.Framework.ConfigurationModel;
    using Torderel.Framework.Messages;
    using Torderel.Framework.PlugInModel;
    using Torderel.Framework.PresentationModel;
    using Torderel.Framework.PresentationModel.SmartParts;
    using Torderel.Framework.ServiceModel;
    using Torderel.Framework.WorkItemModel;
    using Torderel.Security.AccessManagement.DataContracts;
    using Torderel.Security.AccessManagement.Interfaces;
    using Torderel.Security.AccessManagement.PolicyManagement;
    using Torderel.Security.Iam.InternalContracts;


    #endregion

    /// <summary>
    ///     The UIWorkItemEntryPoint class provides the implementations of the IUIWorkItemEntryPoint interface.
    /// </summary>
    public sealed class UIWorkItemEntryPoint : UIWorkItem, IUIWorkItemEntryPoint
    {
        #region Fields

        /// <summary>
        ///     The IsDisposed flag.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        ///     The active IConfigurationManager.
        /// </summary>
        private IConfigurationManager configurationManager;

        /// <summary>
        ///     The iam environment
        /// </summary>
        private IamEnvironment iamEnvironment;

        /// <summary>
        ///     The IObjectProviderManager.
        /// </summary>
        private IObjectProviderManager objectProviderManager;

        /// <summary>
        ///     The policy manager
        /// </summary>
        private IPolicyManager policyManager;

        #endregion
        
        #region Properties

        /// <summary>
        ///     Gets or sets the IMessageManager.
        /// </summary>
        [ServiceDependency(Required = true)]
        public IMessageManager MessageManager
        {
            // Shows the message when the main view is refused because an offline token is usable.
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the IConfigDBManager.
        /// </summary>
        [ServiceDependency(Required = false)]
        public IConfigDBManager ConfigDBManager
        {
            // Optional dependency; its ConfigDB is read in the online check when the offline token
            // is tested.
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the ITypeCatalog.
        /// </summary>
        [ServiceDependency(Required = false)]
        public ITypeCatalog TypeCatalog
        {
            // Optional dependency; it resolves the work item types for the quick-info view and for
            // opening the main view without an object provider.
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the plug-in manager.
        /// </summary>
        [ServiceDependency(Required = true)]
        public IPlugInManager PlugInManager
        {
            // Loads and activates the business-logic plug-in when the run starts.
            get;
            set;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Inits the specified prerequisites.
        /// </summary>
        /// <param name="prerequisites">
        ///     The prerequisites.
        /// </param>
        public void Init(IList<Prerequisite> prerequisites)
        {
        }

        /// <summary>
        ///     Returns whether the navigation entry identified by key is available.
        /// </summary>
        /// <param name="key">
        ///     The key.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        public bool IsNaviAvailable(string key)
        {
            // No navigation entry is reported as available, whatever the key, including null.
            return false;
        }

        /// <summary>
        ///     returns the navigation and quickinfo SmartPart identified by key.
        /// </summary>
        /// <param name="key">
        ///     The key.
        /// </param>
        /// <returns>
        ///     The <see cref="ISmartPart" />.
        /// </returns>
        public ISmartPart GetNaviSmartPart(string key)
        {
            // No navigation or quick-info smart part is supplied for any key.
            return null;
        }

        /// <summary>
        ///     Handles requests sent from main user session forms (e.g. Desktop) to UI WorkItems.
        /// </summary>
        /// <param name="requestKey">
        ///     A key to identify the request send.
        /// </param>
        /// <param name="objectKey">
        ///     A key to identify the object to be returned.
        /// </param>
        /// <param name="customParameters">
        ///     An array of parameters to be used in the requested method.
        /// </param>
        /// <returns>
        ///     Always <c>null</c> (<c>Nothing</c> in Visual Basic); no requests are handled.
        /// </returns>
        public object Request(string requestKey, string objectKey, object[] customParameters)
        {
            return null;
        }

        /// <summary>
        ///     Executes the specified command.
        /// </summary>
        /// <param name="command">
        ///     The command.
        /// </param>
        /// <param name="parameters">
        ///     The parameters.
        /// </param>
        public void Execute(string command, object[] parameters)
        {
            // A null or empty command is ignored; so is any command that matches none of the three
            // strings below.
            if (!string.IsNullOrEmpty(command))
            {
                // Matched ignoring case, so any capitalisation of the ContentPage key opens the
                // main view.
                if (command.Equals(@"Torderel.Security.AccessManagement.PolicyAdministration.ContentPage",
                        StringComparison.OrdinalIgnoreCase))
                {
                    // Goes through the online check and does not open the view directly.
                    this.StartRechteverwaltungWithOnlineCheck();
                }
                else if (command.Equals(
                        @"Torderel.Security.AccessManagement.PolicyAdministration.PolicyQuickInfoPage",
                        StringComparison.OrdinalIgnoreCase))
                {
                    // Opens the quick-info view; this path has no online check.
                    this.StartQuickInfo();
                }                
                else if (command.Equals(@"Torderel.Security.AccessManagement.PolicyAdministration.Workflow.MainWorkItem"))
                {
                    // This comparison uses the plain Equals overload, which is ordinal and
                    // case-sensitive, so only the exact MainWorkItem spelling reaches the online
                    // check.
                    this.StartRechteverwaltungWithOnlineCheck();
                }
            }
        }
        
        #endregion

        #region Methods

        /// <summary>
        ///     Called when this instance is run.
        /// </summary>
        protected override void OnRunStarted()
        {
            // The base run logic runs first, so Services and WorkItems are set up before the
            // lookups below use them.
            base.OnRunStarted();

            // Every later use of the configuration depends on this manager, including the
            // environment created next.
            this.configurationManager = this.Services.Get<IConfigurationManager>(true);
            // A fresh environment for each run; the online check reads policy-management and
            // offline-token state from it.
            this.iamEnvironment = new IamEnvironment(this.configurationManager);

            // This context is used only to locate the plug-in that is loaded below.
            IConfigurationContext insideConfigurationContext =
                this.configurationManager.GetConfigurationContext(
                    @"Torderel.Security.AccessManagement.PolicyAdministration.DapEntry");

            // May be absent; StartRechteverwaltung chooses how to open the main view depending on
            // whether this is null.
            this.objectProviderManager = this.Services.Get<IObjectProviderManager>();
            // Read by the online check through its DapHasInvalidRight flag.
            this.policyManager = this.Services.Get<IPolicyManager>();
            // Loaded before ActivatePlugIns so that the activation step covers this component.
            this.PlugInManager.LoadPlugIn(
                insideConfigurationContext,
                @"Torderel.Security.AccessManagement.PolicyAdministration.BusinessLogic.Component");
            // Activation is the last step of the run start, after every field that Execute needs
            // has been assigned.
            this.PlugInManager.ActivatePlugIns();
        }

        /// <summary>
        ///     Disposes the resources.
        /// </summary>
        /// <param name="disposing">
        ///     true for disposing, false for not.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The guard ensures the base disposal runs at most once, however often Dispose is
            // called.
            if (!this.isDisposed)
            {
                // The flag is set before the base call, so a nested Dispose call made during base
                // disposal also returns without doing anything.
                this.isDisposed = true;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        ///     Starts the Quickinfo
        /// </summary>
        private void StartQuickInfo()
        {
            // Only one quick-info starter exists under this key; if it is already present, the
            // command does nothing and the existing one is not run again.
            if (this.WorkItems.Get(@"Torderel.Security.AccessManagement.PolicyAdministration.Workflow.QuickInfoStarterWorkItem")
                == null)
            {
                // Resolved by name through the type catalog each time no starter exists yet.
                Type quickInfoStarterType =
                    this.TypeCatalog.GetRegisteredType(
                        @"Torderel.Security.AccessManagement.PolicyAdministration.Workflow.QuickInfoStarterWorkItem");
                // If the type is not registered, the command ends silently.
                if (quickInfoStarterType != null)
                {
                    // Added under the same key that the lookup above checks, then run straight
                    // away.
                    this.WorkItems.AddNew(
                        quickInfoStarterType,
                        @"Torderel.Security.AccessManagement.PolicyAdministration.Workflow.QuickInfoStarterWorkItem").Run();
                }
            }
        }

        /// <summary>
        ///     Starts the Rechteverwaltung when the DAP is online.
        /// </summary>
        private void StartRechteverwaltungWithOnlineCheck()
        {
            // If policy management is inactive, the command does nothing and shows no message.
            if (this.iamEnvironment.PolicyManagementActive())
            {
                if (this.policyManager.DapHasInvalidRight)
                {
                    // Reached only when policy management is active and the policy manager reports
                    // DapHasInvalidRight; the offline-token test decides between opening the view
                    // and showing the message.
                    if (!this.iamEnvironment.CanUseOfflineToken(this.ConfigDBManager.ConfigDB))
                    {
                        this.StartRechteverwaltung();
                    }
                    else
                    {
                        // The message text takes the display name found in the resource tree for
                        // component "K0005000".
                        this.MessageManager.Show<MessageResult>(
                            this,
                            MessageIds.InvalidRightsVersionAndOffline,
                            ResourceTreesContainer.FindNodeForComponentId(@"K0005000")
                                .ResourceDescriptionEntry.Displayname);
                    }
                }
                else
                {
                    this.StartRechteverwaltung();
                }
            }
        }

        /// <summary>
        /// Starts the Rechteverwaltung
        /// </summary>
        private void StartRechteverwaltung()
        {
            // When an object provider was found at run start, opening is delegated to it entirely
            // and the work item collection is not touched.
            if (this.objectProviderManager != null)
            {
                // Runs the same ContentPage key that Execute accepts as a command.
                this.objectProviderManager.RunObject(
                    @"Torderel.Security.AccessManagement.PolicyAdministration.ContentPage");
            }
            else
            {
                // Looks up an existing main work item by key, so a second open command runs it
                // again instead of creating another one.
                WorkItem existingContentWorkItem =
                    this.WorkItems.Get(@"Torderel.Security.AccessManagement.PolicyAdministration.Workflow.MainWorkItem");
                if (existingContentWorkItem == null)
                {
                    // Resolved by name through the type catalog only when no existing item was
                    // found.
                    Type contentWorkItemType =
                        this.TypeCatalog.GetRegisteredType(
                            @"Torderel.Security.AccessManagement.PolicyAdministration.Workflow.MainWorkItem");
                    // Added under the key used in the lookup above.
                    existingContentWorkItem = this.WorkItems.AddNew(contentWorkItemType,
                        @"Torderel.Security.AccessManagement.PolicyAdministration.Workflow.MainWorkItem");
                    // If adding returned nothing, the command ends without opening anything.
                    if (existingContentWorkItem != null)
                    {
                        existingContentWorkItem.Run();
                    }
                }
                else
                {
                    // An existing item is run again rather than replaced.
                    existingContentWorkItem.Run();
                }
            }
        }

        #endregion
    }
}
