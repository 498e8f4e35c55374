/*
 * Hosts the password list as a content tab of the workplace. The workplace first calls Init with
 * the context, which caches the services and registers this instance as IMainWorkItem. It then
 * calls Show, which places the list smart part in the workspace and activates a browsing active
 * object. Data come from LoadDataAsync during the asynchronous load and reach BindData, which
 * stores a successful response in the work item's state. Commands go through a lazily created
 * ActionContextHandler that shares the same context and calls back here to print.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Arbeitsplatz.Core.Interface.Util;
using Torderel.Framework.ActionModel;
using Torderel.Framework.Collections;
using Torderel.Framework.EventModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.Dcpm.Interface;
using Torderel.Security.Dcpm.Interface.Constants;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement;
using Torderel.Security.Iam.InternalContracts.Properties;

namespace Torderel.Security.Dcpm.Workflow
{
    /// <summary>
    /// Main work item of DPCM plugIn
    /// </summary>
    [WorkItem("Torderel.Security.Dcpm.Workflow.MainWorkItem")]
    public sealed class MainWorkItem : UIWorkItem, IMainWorkItem, IContextContentVisualizer, IContextItemVisualizer,
        IKeyedObject
    {
        /// <summary>
        /// Fetched in Init and null before it; LoadDataAsync uses it, so Init must run before any
        /// load.
        /// </summary>
        private IPasswordEntryManager passwordEntryManager;

        private ISmartPartManager smartPartManager;
        private ISmartPart smartPart;
        /// <summary>
        /// Set in Init. Show, EditEntry and the action context handler all use it, and Show
        /// dereferences it without a check.
        /// </summary>
        private IContext ownContext;

        /// <summary>
        /// Object of action context info
        /// </summary>
        private ActionContextInfo actionContextInfo;

        /// <summary>
        /// Object of action context handler
        /// </summary>
        private ActionContextHandler actionContextHandler;

        #region IContextContentVisualizer

        /// <summary>
        ///     Gets action context info
        /// </summary>
        public ActionContextInfo ActionContextInfo
            => this.actionContextInfo
               ?? (this.actionContextInfo = new ActionContextInfo(this, this.GetActionContextHandler()));

        /// <summary>
        /// Gets edit object of context content visualizer
        /// </summary>
        public string EditObject => GlobalConstants.ContentEntryTypeKey;

        /// <summary>
        ///     Gets exception ticket infos
        /// </summary>
        public ContextContentExceptionTicketInfos ExceptionTicketInfos
        {
            get
            {
                // Built afresh on every read from fixed strings; nothing is cached.
                return new ContextContentExceptionTicketInfos
                {
                    ComponentName = string.Format("{0} [Torderel.Security.DataCenterPasswordManagement]", "B0000349"),
                    ExceptionTicketName = string.Format("Torderel.Security.DataCenterPasswordManagement.MainTab [{0}]", "B0000349")
                };
            }
        }

        /// <summary>
        ///     Returns the name of the menu protocol executed by the content visualizer
        /// </summary>
        public string ExecuteKey => "Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordList";

        /// <summary>
        ///     Name of plugIn
        /// </summary>
        public string PluginName => WorkItemKeys.DapEntryPlugin;

        /// <summary>
        ///     Gets IServiceKontaktInfos of this work item
        /// </summary>
        public ContextContentServiceKontaktInfos ServiceKontaktInfos
        {
            get
            {
                // Looked up through the helper on every read instead of being cached.
                return ServiceKontaktHelper.SetServiceKontaktInfosByComponentId(this, "B0000549");
            }
        }


        /// <summary>
        /// Handles asynchron loaded data after LoadDataAsync call
        /// </summary>
        /// <param name="data">The asynchron loaded data</param>
        public void BindData(object data)
        {
            // The cast expects the response returned by LoadDataAsync; any other type throws
            // InvalidCastException, and null fails inside BindPasswordEntries.
            this.BindPasswordEntries((PasswordEntriesResponse)data);
        }

        /// <summary>
        /// Clears loaded data
        /// </summary>
        public void ClearData()
        {
        }

        /// <summary>
        /// Gets the object value for changing the view options
        /// </summary>
        /// <returns>True if view options available, false if not</returns>
        public bool IsLicenseAvailable()
        {
            // Always reports the license as available.
            return true;
        }

        /// <summary>
        /// Returns whether the content view supports Company Structures or not
        /// </summary>
        /// <returns>True if company structures supported, false if not</returns>
        public bool IsCompanyStructuresAware()
        {
            // Company structures are not supported, so the structure details passed to the load
            // methods are never used.
            return false;
        }

        /// <summary>
        /// Called when context activating has been finished
        /// </summary>
        public void OnContentActivated()
        {
        }

        /// <summary>
        /// Called on context closing
        /// </summary>
        /// <param name="arguments">Object value denoting whether the current context wants to cancel or not</param>
        public void OnContextClosing(System.ComponentModel.CancelEventArgs arguments)
        {
        }

        /// <summary>
        /// Called when asynchron loading of data has been canceled
        /// </summary>
        public void OnCanceled()
        {
        }

        /// <summary>
        /// Called when active object context has been changed
        /// </summary>
        public void OnActiveObjectChangeCompleted()
        {
        }

        /// <summary>
        /// Called when asynchron loading data has been canceled
        /// </summary>
        /// <param name="exception">The occured exception</param>
        public void OnError(Exception exception)
        {
            // Wraps the load error and rethrows it, so it reaches the caller of OnError instead of
            // being handled here.
            throw new AggregateException("An exception occurred while asynchron loading data.", exception);
        }

        /// <summary>
        /// Handles data loaded prepare for asynchron loading data
        /// </summary>
        /// <param name="companyStructuresDetails">The details of current company structures</param>
        /// <param name="cancellationToken">The object value which offers the ability to cancel an asynchron task before an operation is completed</param>
        /// <returns>Object containing necessary information for data loading</returns>
        public object PrepareLoadDataAsync(CompanyStructuresDetails companyStructuresDetails, System.Threading.CancellationToken cancellationToken)
        {
            // Returning null is enough because LoadDataAsync ignores its prompt and preparation
            // arguments.
            return null;
        }

        /// <summary>
        /// Handles loading process
        /// </summary>
        /// <param name="beforeLoadDataParameter">Object containing necessary information of before loading data</param>
        /// <returns>Object containing necessary information for data loading</returns>
        public object PromptUiBeforeLoadData(BeforeLoadDataParameter beforeLoadDataParameter)
        {
            return null;
        }

        /// <summary>
        /// Handles asynchron loading
        /// </summary>
        /// <param name="promptUiBeforeLoadDataResult">Result of prompt UI</param>
        /// <param name="companyStructuresDetails">The details of current company structures</param>
        /// <param name="cancellationToken">The object value which offers the ability to cancel an asynchron task before an operation is completed</param>
        /// <returns>Loaded data</returns>
        public object LoadDataAsync(object promptUiBeforeLoadDataResult, CompanyStructuresDetails companyStructuresDetails, System.Threading.CancellationToken cancellationToken)
        {
            // Ignores the prompt result, the company structures and the cancellation token, and
            // always loads every entry.
            return GetAllPasswordEntries();
        }

        /// <summary>
        /// Returns the status bar text
        /// </summary>
        /// <param name="section">Section denoting which property will be returned</param>
        /// <returns>String representing status bar text</returns>
        public string GetStatusBarText(StatusBarSection section)
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets the tab title for the content visualizer.
        /// </summary>
        /// <returns>The tab title of the context content visualizer.</returns>
        public string GetTitle()
        {
            return Resources.DataCenterPasswordTabTitle;
        }

        /// <summary>
        /// Handles initialize process
        /// </summary>
        /// <param name="context">Instance of active context</param>
        public void Init(IContext context)
        {
            // Makes the [Dependency] IMainWorkItem of ActionContextHandler resolve to this
            // instance; it must happen before GetActionContextHandler builds the handler.
            this.Items.RegisterDependency(typeof(IMainWorkItem), null, this);

            // Both services are cached for the loading and Show paths.
            passwordEntryManager = Services.Get<IPasswordEntryManager>(true);
            smartPartManager = Services.Get<ISmartPartManager>(true);
            // The same context is later handed to the action context handler and used for
            // selection lookups.
            ownContext = context;
        }

        /// <summary>
        /// Handles custom parameters which would be set
        /// </summary>
        /// <param name="customParameter">Object containing custom parameter</param>
        public void SetCustomParameter(Dictionary<string, object> customParameter)
        {
        }

        /// <summary>
        /// Shows a prompt during activation, return while connection responding data
        /// </summary>
        public void ShowLoadPrompt()
        {
        }

        /// <summary>
        /// Saves the settings of the content view
        /// </summary>
        public void SaveSettings()
        {
        }

        /// <summary>
        /// Handles main UIWorkItem after Show routine
        /// </summary>
        /// <param name="workspaceKey">Key which determines workspace of this workitem</param>
        public void Show(string workspaceKey)
        {
            // A new list smart part owned by this work item is created on every Show call.
            this.smartPart = smartPartManager.AddNewSmartPart(
                "Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordList",
                "Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordList",
                this);

            this.Workspaces[workspaceKey].Show(this.smartPart);

            // Runs after the list is visible. It activates an active object under the content
            // entry key, the same key InternalStaticMethods filters on when it reads the
            // selection.
            InitializeActiveObjectContext();
        }

        #endregion

        /// <summary>
        /// Hide prompt after loading data
        /// </summary>
        public void HidePrompt()
        {
        }

        /// <summary>
        ///     Event for printing grid
        /// </summary>
        [EventPublication("Torderel.Security.IdentityManagement.ContentView.PrintPasswords", PublicationScope.WorkItem)]
        public event EventHandler PrintGrid;

        /// <summary>
        ///     Change consultant number for selected password
        /// </summary>
        void IMainWorkItem.EditEntry()
        {
            // Created without a key in WorkItems, unlike ActionContextHandler, which adds edit
            // work items to Items under their registered key.
            var editPasswordWorkItem = this.WorkItems.AddNew<EditPasswordWorkItem>();
            // OnRunStarted of the edit work item replaces this value with the selection it reads
            // itself.
            editPasswordWorkItem.ConsultantNumberToEdit = InternalStaticMethods.GetConsultantNumberOfSelectedPassword(ownContext);

            editPasswordWorkItem.Run();
            // Runs right after Run returns; the dialog's close handler also terminates the work
            // item.
            editPasswordWorkItem.Terminate();
        }

        /// <summary>
        ///     Activates those commands, which belong to the workitem.
        /// </summary>
        void IMainWorkItem.PrintGrid()
        {
            // Subscribers of the work-item-scoped PrintGrid publication do the printing; with
            // none, nothing happens.
            this.PrintGrid?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Reloads the list when an edit finds its entry gone or fails to update it
        /// </summary>
        /// <param name="sender">The edit work item.</param>
        /// <param name="e">Empty event data.</param>
        [EventSubscription("Torderel.Security.Dcpm.RefreshList")]
        public void OnRefreshList(object sender, EventArgs e)
        {
            this.ownContext.RefreshData();
        }

        /// <summary>
        /// Gets the action context handler implementation
        /// </summary>
        /// <returns>The action context handler object for ActionModel processing</returns>
        private ActionContextHandler GetActionContextHandler()
        {
            // Built only once, so ActionContextInfo and every later call share a single handler
            // bound to ownContext. If this runs before Init, that context is null.
            if (this.actionContextHandler == null)
            {
                this.actionContextHandler = this.Items.AddNew<ActionContextHandler>();
                this.actionContextHandler.SetActiveContext(ownContext);
            }

            return this.actionContextHandler;
        }

        /// <summary>
        /// Loads all password entries from database
        /// </summary>
        /// <returns>The response containing all password entries</returns>
        private PasswordEntriesResponse GetAllPasswordEntries()
        {
            // The response is returned as is, and BindData checks its result category.
            return passwordEntryManager.GetAllPasswordEntries();
        }

        /// <summary>
        /// Bind Password Entries from database to WorkItem internal storage
        /// </summary>
        /// <param name="response">Response containing all necessary information</param>
        private void BindPasswordEntries(PasswordEntriesResponse response)
        {
            // On a non-Success result the previously stored list stays in state and nothing is
            // reported.
            if (response.Result.ResultCategory == ResultCategoryTypes.Success)
            {
                // A successful load replaces the whole list under this state key.
                this.State["Torderel.Security.Dcpm.AllPasswords"] = response.PasswordEntries;
            }
        }

        /// <summary>
        /// Initialize the IEO context
        /// </summary>
        private void InitializeActiveObjectContext()
        {
            // Uses the same key as EditObject, so the selection helpers find objects of this
            // content.
            var context = new ActiveObjectContext
                          {
                              Key = GlobalConstants.ContentEntryTypeKey, 
                              Type = "BROWSING"
                          };

            this.ownContext.ActivateActiveObjects(context);
        }
    }
}
