/*
 * Runs the main policy-administration tab. Startup is allowed only when the current user has
 * policy-admin rights and no identity carries the membership-manipulation error. It then creates
 * and runs three child work items for the user, resource and online tabs. Loading happens in two
 * steps: LoadDataAsync fetches the identities and the selected tab's data off the UI thread, and
 * BindData passes that result to the matching child, rechecking the user tab for manipulation
 * until the check first passes. Identity and group events from the IAM manager only record what
 * changed, and the next content activation reloads the user tab and refreshes the resource tab.
 * Init must run before Show, because Show and the child work items use the services and context
 * that Init stores.
 */
#region Using Directives

#region Using SystemNamespaces

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Authentication;
using System.Threading;
using System.Windows.Forms;

#endregion

#region Using TorderelNamespaces

using Torderel.ConfigDB;
using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;

using Torderel.Framework;
using Torderel.Framework.Collections;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.EventModel;
using Torderel.Framework.Messages;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.Duration;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.RegisterAppContext;
using Torderel.Framework.Security;
using Torderel.Framework.StateModel;
using Torderel.Framework.WorkItemModel;

using Torderel.Security.AccessManagement;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.AccessManagement.PolicyManagement;
using Torderel.Security.AccessManagement.PolicyAdministration.Data;
using Torderel.Security.AccessManagement.PolicyAdministration.ForeignObjectManager;
using Torderel.Security.AccessManagement.PolicyAdministration.Workflow.ActionContextHandler;

using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.ClientInterfaces.ViewStateExchanger;
using Torderel.Security.IdentityManagement.Messages;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;

#endregion

#endregion

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
	#region Using Aliases

	using ReturnMessageType = Security.IdentityManagement.DataContracts.Enumerations.ReturnMessageType;

	#endregion

	/// <summary>
	/// Main Work Item of ACC-V2
	/// </summary>
	[WorkItem("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.MainWorkItem")]
	public sealed class MainWorkItem : UIWorkItem, IContextContentVisualizer, IContextItemVisualizer, IKeyedObject, IMainWorkItem
	{

        #region Fields

		/// <summary>
		/// Component identifier used both for the service contact lookup and, in brackets, in the
		/// component and ticket names of the exception ticket infos.
		/// </summary>
		private const string ComponentId = "B0000476";

		/// <summary>
		/// Set by any group add, change or remove event. Together with changedTorderelIdentities it
		/// decides in OnContentActivated whether a reload is needed, and it is reset after that
		/// reload.
		/// </summary>
		private bool torderelGroupChanged;
		/// <summary>
		/// Identifiers of identities reported changed since the last refresh. AddIfNoExists keeps
		/// each identifier at most once; the list is handed to the resource tab and then cleared.
		/// </summary>
		private readonly IList<string> changedTorderelIdentities = new List<string>();

		/// <summary>
		/// Header of the tab currently selected, compared with the Common header constants to route
		/// loading, binding and selection. It is null until Show or SetSelectedTabe sets it, and
		/// Equals on it then throws NullReferenceException.
		/// </summary>
		private string selectedTabe;
		/// <summary>
		/// Handle returned by the app-context registration; disposed when the context closes and
		/// left null if the registration service cannot be resolved.
		/// </summary>
		private IDisposable ccRegisterContext;
		/// <summary>
		/// Number of loads of the online tab done in SetSelectedTabe; a load happens only while it
		/// is 0, so the tab loads there once per instance.
		/// </summary>
		private int counterOnlineTabeWorkitem;
		/// <summary>
		/// Same rule as the online counter, for the resource tab: only a value of 0 triggers the
		/// load.
		/// </summary>
		private int counterResourceTabeWorkitem;
		/// <summary>
		/// Content view created in CreateWorkItems and shown in the target workspace by Show.
		/// </summary>
		private ISmartPart contentViewSmartPart;

		#region Services

		/// <summary>
		/// Context passed to Init. It initialises the child work items, activates active objects,
		/// backs the action handler, and is removed from the context master when manipulation is
		/// found for a non-IAM-admin.
		/// </summary>
		private IContext ownContext;
		private IConfigDBManager configDbManager;
		private IMessageManager messageManager;
		private ISmartPartManager smartPartManager;
		private IPolicyAdministrationManager policyAdministrationManager;
		private IInternalIdentityManager identityManager;
		private IIamManager iamManager;
		private IPlugInManager plugInManager;

		#endregion
		
		#region WorkItems

		private UserTabeWorkItem userTabeWorkItem;
		private ResourceTabeWorkItem resourceTabeWorkItem;
		private OnlineTabeWorkItem onlineTabeWorkItem;

		#endregion
		
		/// <summary>
		/// Becomes true after the first BindData. Before that, SetCustomParameter does nothing and
		/// groups are preselected by BindData itself.
		/// </summary>
		private bool wasBound;

		/// <summary>
		/// Both the handler and the info are created lazily on the first read of ActionContextInfo
		/// and then reused.
		/// </summary>
		private MainActionContextHandler mainActionContextHandler;
		private ActionContextInfo actionContextInfo;

		private ISelectedIdentifiersExchanger selectedIdentifiersExchanger;
		/// <summary>
		/// Identifiers last received from the exchanger. They are kept between calls, so the last
		/// known selection is applied again when the exchanger reports no update.
		/// </summary>
		private List<string> selectedGroups = new List<string>();

		/// <summary>
		/// Used to switch the custom prompt behavior on in ShowLoadPrompt and off in HidePrompt.
		/// </summary>
		private IDurationService durationService;

		/// <summary>
		/// Marks that the manipulation check in BindData has passed once; after that the user tab
		/// binds without rechecking. If the check fails, this stays false and the next bind checks
		/// again.
		/// </summary>
		private bool isStarted;
		#endregion

		#region Constructors

		/// <summary>Initializes a new instance of the Torderel.Security.AccessManagement.PolicyAdministration.Workflow.MainWorkItem class.</summary>
        public MainWorkItem()
        {
        }

		#endregion

		#region IWorkItemPlugIn Members

		/// <summary>Gets the execution key of the plugin.</summary>
		public string ExecuteKey
		{
			get
			{
				return "Torderel.Security.AccessManagement.PolicyAdministration.Workflow.MainWorkItem";
			}
		}

		#endregion

		#region IContextItemVisualizer members
		
		/// <summary>Gets name of the plugin.</summary>
		public string PluginName
		{
			get { return "Torderel.Security.AccessManagement.PolicyAdministration.DapEntry"; }
		}
		
		/// <summary>Gets the type of the context (e.g TorderelRole).</summary>
		/// <value>The type of the edit object.</value>
		public string EditObject
		{
			get { return "TorderelRole"; }
		}
		
		/// <summary>Gets contextual based service.</summary>
		/// <value>The service kontakt infos.</value>
		public ContextContentServiceKontaktInfos ServiceKontaktInfos
		{
			get
			{
				// Contact infos are derived from ComponentId by the shared helper.
				return Arbeitsplatz.Core.Interface.Util.ServiceKontaktHelper.SetServiceKontaktInfosByComponentId(this, ComponentId);
			}
		}
		
		/// <summary>Gets contextual based exception ticket infos.</summary>
		/// <value>The exception ticket infos.</value>
		public ContextContentExceptionTicketInfos ExceptionTicketInfos
		{
			get
			{
				// Both names embed ComponentId, so tickets from this tab can be matched to the
				// same component as the contact infos.
				ContextContentExceptionTicketInfos infos = new ContextContentExceptionTicketInfos();
				infos.ComponentName = String.Format("{0} [Torderel.Security.AccessManagement]", ComponentId);
				infos.ExceptionTicketName = String.Format("Torderel.Security.AccessManagement.MainTab [{0}]", ComponentId);
				return infos;
			}
		}

		/// <summary>
		/// Gets information about actions that can be executed for this work item. 
		/// </summary>
		public ActionContextInfo ActionContextInfo
		{
			get
			{
				// The first read creates the info together with the action context handler, which
				// registers the handler in Items; later reads return the same instance.
				return actionContextInfo
					?? (actionContextInfo = new ActionContextInfo(this, GetActionContextHandler()));
			}
		}

		#endregion

		#region Interface Members

		#region IMainWorkItem Members

		/// <summary>Sets the custom parameter.</summary>
		/// <param name="parameter">The parameter.</param>
		public void SetCustomParameter(Dictionary<string, object> parameter)
		{
			// The parameter dictionary is not read. The call only reapplies the group preselection
			// once data has been bound.
			if (wasBound)
			{
				PreselectGroups();
			}
		}

		#endregion
		
		/// <summary>Determines whether the license is available.</summary>
		/// <returns>
		/// 	<c>true</c> if license is available; otherwise, <c>false</c>.
		/// </returns>
		public bool IsLicenseAvailable()
		{
			// hat der angemeldete nicht alle Rechte in IdentityManagement?
			if (!HasCurrentUserAllRights())
			{
				// HasCurrentUserAllRights has already shown its message, so only the result is
				// returned here.
				return false;
			}

			// Only non-IAM-admins are refused here; IAM admins see a warning and the method
			// carries on.
			if (ExistsManipulatedTorderelIdentities())
			{
				return false;
			}

			// Reached only when both checks pass, so the rescue offer goes only to users who may
			// open the tab.
			CreateRescueProgram();

			return true;
		}

		#region contextual based functions

		/// <summary>Inits the actual plugin.</summary>
		/// <param name="context">The actual context.</param>
		public void Init(IContext context)
		{
			// register
			Items.RegisterDependency(typeof(IMainWorkItem), null, this);

			// get services
			configDbManager = Services.Get<IConfigDBManager>(true);
			// The services are stored in fields, so every later call depends on Init having run
			// first.
			messageManager = Services.Get<IMessageManager>(true);
			smartPartManager = Services.Get<ISmartPartManager>(true);
			durationService = Services.Get<IDurationService>(true);
			policyAdministrationManager = Services.Get<IPolicyAdministrationManager>(true);
			// The cast throws InvalidCastException if the registered identity manager does not
			// also implement the internal interface.
			identityManager = (IInternalIdentityManager) Services.Get<IIdentityManager>(true);
			iamManager = Services.Get<IIamManager>(true);
			plugInManager = Services.Get<IPlugInManager>(true);
			selectedIdentifiersExchanger = Services.Get<ISelectedIdentifiersExchanger>(true);

			// set service facade anker context
			ownContext = context;

			// register for the messagingservice
            RegisterForMessagingService();
		}

		/// <summary>
		/// Provide input for the task to use when load data.
		/// The input is required to be thread safe and should not use any types referencing DAP framework elements that
		/// can only be accessed using the UI thread.
		/// </summary>
		/// <param name="companyStructuresDetails"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		public object PrepareLoadDataAsync(CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken)
		{
			// no input specified
			return null;
		}

		/// <summary>
		/// This function is called on the UI thread for prompting the user for any required inputs needed to prepare for
		/// loading data.  
		/// IPromptBehavior can be used to show a thread blocking UI (SetBehavior) or be used in this function to prompt the 
		/// blocking UI. 
		/// If the user cancels the prompt, that clear's the DAP Framework BlockingPromptManager's blocking behavior so it
		/// will not force the blocking prompt ui onscreen, and returns null. 
		/// The return value of this function is the input to LoadDataAsync.
		/// </summary>
		/// <param name="beforeLoadDataParameter"></param>
		/// <returns></returns>
		public object PromptUiBeforeLoadData(BeforeLoadDataParameter beforeLoadDataParameter)
		{
			// UI is not needed
			return null;
		}

		/// <summary>
		/// This function loads all data asynchronously, to eliminate blocking of all features.
		/// </summary>
		/// <param name="promptUiBeforeLoadDataResult"></param>
		/// <param name="companyStructuresDetails"></param>
		/// <param name="cancellationToken"></param>
		/// <returns>The loaded data.</returns>
		public object LoadDataAsync(object promptUiBeforeLoadDataResult, CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken)
		{
			// Runs off the UI thread. The identities are always loaded, but only the user tab's
			// result carries them to BindData.
			var data = new AsyncLoadedData();

            // Lade alle torderel identities (für SoD-Prüfung)
            GetTorderelIdentitiesRequest request = new GetTorderelIdentitiesRequest();
            data.TorderelIdentities = identityManager.GetTorderelIdentities(request).TorderelIdentities;

			// Caches are cleared before any tab loads, so the selected tab reads current policy
			// data.
			policyAdministrationManager.ClearCaches();
			// The result type differs per tab: AsyncLoadedData for the user tab, the child's raw
			// result for the others. BindData must see the same tab selected to interpret it.
			if (selectedTabe.Equals(Common.Header_UserTabe))
			{
				// The as-cast yields null if the child returns anything other than a
				// PolicyOverview.
				data.DsSubjects = userTabeWorkItem.LoadDataAsync() as PolicyOverview;
				return data;
			}

			if (selectedTabe.Equals(Common.Header_OnlineTabe))
			{
				// Returned unwrapped, so BindData hands it straight to the online child.
				return onlineTabeWorkItem.LoadDataAsync();
			}

			if (selectedTabe.Equals(Common.Header_RessourcenTabe))
			{
				return resourceTabeWorkItem.LoadDataAsync();
			}

			// An unrecognised header yields null data.
			return null;
		}
		
		/// <summary>Gets the status bar text.</summary>
		/// <param name="section">The section.</param>
		/// <returns>The status text.</returns>
		public string GetStatusBarText(StatusBarSection section)
		{
			string statusIndicator = string.Empty;
			switch (section)
			{
				// default(StatusBarSection) is the enum's zero value and gives empty text. Because
				// duplicate case labels do not compile, neither MandantId nor DataPath can be
				// zero.
				case default(StatusBarSection):
					break;
				case StatusBarSection.MandantId:
					statusIndicator = string.Empty;
					break;
				case StatusBarSection.DataPath:
					// Only the data path section has content, read from the config DB. Any value
					// outside the three cases throws.
					statusIndicator = InternalStaticMethods.GetStatusBarDataPath(configDbManager.ConfigDB);
					break;
				default:
					throw new NotImplementedException("Unknown value of the StatusBarSection enum.");
			}
			return statusIndicator;
		}
		
		/// <summary>Contents activated.</summary>
		public void OnContentActivated()
		{
			// refresh the current view when data changed
			if (changedTorderelIdentities.Any() || torderelGroupChanged)
			{
				// Events only record changes; the reload is done here, when the tab becomes active
				// again.
				UpdateDataWithChangedTorderelIdentitiesOrGroups();
			}
		}
		
		/// <summary>Actives an object change compeleted.</summary>
		public void OnActiveObjectChangeCompleted()
		{
			// do nothing
		}

		/// <summary>
		/// Determines whether [is company structures aware].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if [is company structures aware]; otherwise, <c>false</c>.
		/// </returns>
		public bool IsCompanyStructuresAware()
		{
			return false;
		}

		/// <summary>Gets the title.</summary>
		/// <returns>Returns the actual tab title.</returns>
		public string GetTitle()
		{
			return Common.AccessManagementMainTabTitle;
		}

		/// <summary>Shows the plugin in the given workspace.</summary>
		/// <param name="workspaceKey">The key of the workspace to show this in.</param>
		public void Show(string workspaceKey)
		{
			// create work items
			CreateWorkItems();

			// run work items
			RunWorkItems();

			// activate content view smart part
			Workspaces[workspaceKey].Show(contentViewSmartPart);

			// check what was the last selected content
			if (String.IsNullOrEmpty(selectedTabe))
			{
				// On the first show, the user tab view is activated in the policy tab workspace
				// and the selection is recorded both in the field and in State.
				Workspaces["tabWorkspacePolicy"].Activate(userTabeWorkItem.SmartParts["Torderel.Security.AccessManagement.PolicyAdministration.Presentation.UserTabeViewNew"]);

				selectedTabe = Common.Header_UserTabe;
				
				State["Torderel.Security.AccessManagement.SelectedTabe"] = selectedTabe;
			}
		}
		
		/// <summary>Shows the prompt.</summary>
		public void ShowLoadPrompt()
		{
			// activate custom blocking behavior for showing some prompt
			durationService.SetBehavior(Behavior.CustomPrompt);
		}

		/// <summary>Binds the specified data.</summary>
		/// <param name="data">The returned data from the asynchronously method LoadDataAsync().</param>
		public void BindData(object data)
		{
			// which container is activated?
			if (selectedTabe.Equals(Common.Header_UserTabe))
			{
                // Unboxing requires data to be a boxed AsyncLoadedData, which LoadDataAsync
                // produces when the user tab was selected. Any other type throws
                // InvalidCastException, and null throws NullReferenceException.
                var asyncLoadedData = (AsyncLoadedData)data;

				// nur wenn nicht bereits gestartet prüfen
                if (!isStarted)
                {
                    // If the check closed the context, nothing is bound and isStarted stays false.
                    if (CheckManipulated(asyncLoadedData.TorderelIdentities))
                    {
                        return;
                    }

					isStarted = true;
                }

                // The preselection runs after the bind, so the user tab already holds data when
                // the selected subject is written into its State.
                userTabeWorkItem.BindData(asyncLoadedData.DsSubjects);
				PreselectGroups();
			}
			else if (selectedTabe.Equals(Common.Header_OnlineTabe))
			{
				onlineTabeWorkItem.BindData(data);
				// Copies the current user's subject id from this item's State into the online
				// child's State after binding.
				onlineTabeWorkItem.State["Torderel.Security.AccessManagement.CurrentUserSubjectId"] = State["Torderel.Security.AccessManagement.CurrentUserSubjectId"];
			}
			else if (selectedTabe.Equals(Common.Header_RessourcenTabe))
			{
				resourceTabeWorkItem.BindData(data);
			}

			// Runs after whichever tab was bound, and sets wasBound so that later
			// SetCustomParameter calls take effect.
			SetInitialActiveObjectContext();
			wasBound = true;
		}
        
        /// <summary>
        /// Überprüft die geladenen Identitäten auf manipulierte Mitgliedschaften und gibt eine Meldung aus.
        /// </summary>
        /// <param name="torderelIdentities"></param>
        private bool CheckManipulated(TorderelIdentities torderelIdentities)
        {
            // Inspects the return message of the collection as a whole, whereas
            // ExistsManipulatedTorderelIdentities inspects each identity. Both match the same
            // message id with ordinal comparison and require the Error type.
            if (torderelIdentities.ReturnMessage != null && torderelIdentities.ReturnMessage.MessageType == ReturnMessageType.Error && string.Equals(torderelIdentities.ReturnMessage.MessageId, "IDM29006"))
            {
                if (Utils.IsIamAdmin)
                {
                    // IAM admins get only a warning and binding continues.
                    messageManager.Show(this, "RVA83020");
                    return false;
                }
                messageManager.Show(this, "RVA83021");

                // close the policy editor to prevent security leak
                Services.Get<IContextMasterService>(true).RemoveContext(ownContext);

                // True tells BindData to skip binding, because the context has just been removed.
                return true;
            }

            return false;
        }

        /// <summary>Hides the prompt.</summary>
		public void HidePrompt()
		{
			// set default blocking behavior back again
			durationService.ResetBehavior(Behavior.CustomPrompt);
		}

		/// <summary>Clears the data.</summary>
		public void ClearData()
		{
			// do nothing
		}

		/// <summary>
		/// Handles the OnContextClosing.
		/// </summary>
		/// <remarks>Handles unsubscription to events, and performs de-registrations.</remarks>
		/// <param name="arguments">The <see cref="T:System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
		public void OnContextClosing(CancelEventArgs arguments)
        {
            // Only the app-context registration is released here; the event handlers are removed
            // in OnTerminating.
            if (ccRegisterContext != null)
            {
                ccRegisterContext.Dispose();
            }
		}
		
		/// <summary>
		/// Saves the settings during closing the tab.
		/// </summary>
		public void SaveSettings()
		{
			// no data to save
		}

		/// <summary>
		/// Implement this when uiThread encounters an error or exception thrown from PrepareLoadData, LoadDataAsync, or
		/// one of the other async data functions with the uiThreadWorker.
		/// </summary>
		/// <param name="exception"></param>
		public void OnError(Exception exception)
		{
			// Wraps and rethrows, so a loading error is never swallowed here.
			throw new AggregateException("An exception occurred while asynchron loading data.", exception);
		}

		/// <summary>
		/// Implement this when the uiThread is canceled before it is completed. 
		/// Generally this indicates that the worker was canceled by either the app or another worker thread level error
		/// occurred.
		/// </summary>
		/// <remarks>If the function <see cref="OnError">OnError(Exception exception)</see> is implemented this function is 
		/// not executed automatically. So please do the UI reloading operations in
		/// both methods.</remarks>
		public void OnCanceled()
		{
			// do nothing because there are no active processes running for this wi
		}
		#endregion

		#endregion Interface Members

		/// <summary>Repairs the invalid right.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Torderel.Framework.EventModel.DataEventArgs`1"/> instance containing the event data.</param>
		[EventSubscription("Torderel.Security.AccessManagement.RepairInvalidRight")]
		public void RepairInvalidRight(object sender, DataEventArgs<string> e)
		{
		    // precondition
		    Guard.ArgumentNotNull(e, "e");

		    // e.Data is used as a resource id, both for the repair and for the node lookup on
		    // failure.
		    var repairInvalidRightResult = policyAdministrationManager.RepairInvalidRight(e.Data);

		    if (repairInvalidRightResult.ResultCategory == ResultCategoryTypes.OperationSucceded)
		    {
		        // On success, both the user tab and the resource tab are notified with the same
		        // resource id.
		        userTabeWorkItem.InvalidRightVersionRepaired(e.Data);
		        resourceTabeWorkItem.InvalidRightVersionRepaired(e.Data);
		    }
		    else
		    {
		        // show error message
		        var resourceNode = ResourceTreesContainer.FindNodeByResourceId(e.Data);
		        // On failure, the node found by the same id supplies the display name for the
		        // message; the node has to exist for this to work.
		        messageManager.Show<MessageResult>(this, MessageIds.RightsConverterFailed, resourceNode.ResourceDescriptionEntry.Displayname);
		    }
		}
		
        #region private methods

		/// <summary>Gets the action context handler.</summary>
		/// <returns>The MainActionContextHandler.</returns>
		private MainActionContextHandler GetActionContextHandler()
		{
			// Created once, added to Items and bound to ownContext, so it must not be created
			// before Init has set the context.
			if (mainActionContextHandler == null)
			{
				mainActionContextHandler = Items.AddNew<MainActionContextHandler>();
				mainActionContextHandler.SetActiveContext(ownContext);
			}
			return mainActionContextHandler;
		}

		/// <summary>Determines whether [has current user all rights].</summary>
		/// <returns></returns>
		private bool HasCurrentUserAllRights()
		{
            // Holt das Principal-Objekt des aktuellen Benutzers
			TorderelPrincipal principal = Thread.CurrentPrincipal as TorderelPrincipal;

            // Wurde das Principal-Objekt noch nicht gesetzt?
            if (principal == null || principal.IamRole == null)
			{
                // Der Token des aktuellen Benutzers muß geholt werden, damit das Principal-Objekt gesetzt wird.
				var authBase = Services.Get<IAuthenticationService>(true);
				// The token is fetched only for its side effect of setting the thread principal,
				// as the existing comments say.
				authBase.GetCurrentTorderelIdentityToken();

                // Principal erneut holen
				principal = Thread.CurrentPrincipal as TorderelPrincipal;

                // Wurde das Principal-Objekt gesetzt?
                if (principal == null)
				{
                    // Only a null principal throws. A principal whose IamRole is still null after
                    // the fetch is accepted.
                    throw new AuthenticationException("torderelPrincipal");
				}
			}

		    // hat der Benutzer alle in acm verwendeten Rechte?
			if (!Utils.IsPolicyAdmin)
			{
				// The decision comes from Utils.IsPolicyAdmin. The message is looked up by id and
				// shown through ShowMessage, which skips a null message.
				IMessageObject message = messageManager.GetMessageObject("RVA83001");
				ShowMessage(message);
				return false;
            }

			return true;
        }

        /// <summary>Determines whether exists manipulated Torderel identities.</summary>
        /// <returns>
        /// 	<c>true</c> if there is at least one manipulated <see cref="Torderel.Security.IdentityManagement.DataContracts.TorderelIdentity"/> group contained; otherwise, <c>false</c>.
        /// </returns>
		private bool ExistsManipulatedTorderelIdentities()
		{
            // Loads every identity and looks for one whose own return message is an error with the
            // manipulation id, compared ordinally.
            GetTorderelIdentitiesRequest request = new GetTorderelIdentitiesRequest();
            var torderelIdentities = identityManager.GetTorderelIdentities(request);

            var isManipulated = torderelIdentities.TorderelIdentities.Any(
                di => di.IsError() && string.Equals(di.ReturnMessage.MessageId, "IDM29006", StringComparison.Ordinal));

            if (isManipulated)
            {
                if (Utils.IsIamAdmin)
                {
                    // IAM admins are warned and false is returned, so startup continues. Everyone
                    // else is warned and gets true.
                    messageManager.Show(this, "RVA83020");
                }
				else
				{
                    messageManager.Show(this, "RVA83021");
                    return true;
                }
            }

            return false;
		}

		/// <summary>Creates the work items.</summary>
		private void CreateWorkItems()
		{
			// add work items
            if (userTabeWorkItem == null)
            {
                // Each child is created once under a fixed key, but Init runs on every Show, so a
                // repeated Show re-initialises existing children with ownContext.
                userTabeWorkItem = WorkItems.AddNew<UserTabeWorkItem>("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.UserTabeWorkItem");
            }

            userTabeWorkItem.Init(ownContext);

			if (onlineTabeWorkItem == null)
			{
				onlineTabeWorkItem = WorkItems.AddNew<OnlineTabeWorkItem>("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.OnlineTabeWorkItem");
            }

            onlineTabeWorkItem.Init(ownContext);

            if (resourceTabeWorkItem == null)
            {
                resourceTabeWorkItem = WorkItems.AddNew<ResourceTabeWorkItem>("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.ResourceTabeWorkItem");
            }

            resourceTabeWorkItem.Init(ownContext);

            // add smart part
			contentViewSmartPart = smartPartManager.AddNewSmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.PolicyContentView", "Torderel.Security.AccessManagement.PolicyAdministration.Presentation.PolicyContentView", this);
			// Identity changes, removals and group assignment changes share one handler that
			// records the identifier. The bulk change event records each id it carries, and the
			// group events only set the flag. Each is removed before it is added, so a repeated
			// Show subscribes it once; all seven are removed in OnTerminating.
			iamManager.TorderelIdentityChanged -= TorderelIdentityChanged;
			iamManager.TorderelIdentityChanged += TorderelIdentityChanged;
			iamManager.TorderelIdentitiesChanged -= TorderelIdentitiesGroupAssignmentChanged;
			iamManager.TorderelIdentitiesChanged += TorderelIdentitiesGroupAssignmentChanged;
			iamManager.TorderelIdentityGroupAssignmentChanged -= TorderelIdentityChanged;
			iamManager.TorderelIdentityGroupAssignmentChanged += TorderelIdentityChanged;
			iamManager.TorderelIdentityRemoved -= TorderelIdentityChanged;
			iamManager.TorderelIdentityRemoved += TorderelIdentityChanged;
			iamManager.TorderelGroupAdded -= TorderelGroupChanged;
			iamManager.TorderelGroupAdded += TorderelGroupChanged;
			iamManager.TorderelGroupChanged -= TorderelGroupChanged;
			iamManager.TorderelGroupChanged += TorderelGroupChanged;
			iamManager.TorderelGroupRemoved -= TorderelGroupChanged;
			iamManager.TorderelGroupRemoved += TorderelGroupChanged;
		}

        /// <summary>Runs the work items.</summary>
        private void RunWorkItems()
        {
            // run work items
            userTabeWorkItem.Run();
			// Children run in the order user, online, resource, after their Init calls in
			// CreateWorkItems.
			onlineTabeWorkItem.Run();
			resourceTabeWorkItem.Run();
        }

        /// <summary>Shows the message.</summary>
		/// <param name="message">The <see cref="Torderel.Framework.Messages.IMessageObject"/> instance containing the message data.</param>
        private void ShowMessage(IMessageObject message)
        {
		    // precondition
            if (message == null)
            {
                // A null message or a missing message manager shows nothing.
                return;
            }
			if (this.messageManager == null)
			{
				return;
			}

			messageManager.Show(this, message);
        }

        /// <summary>Datevs the identity changed.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Torderel.Framework.EventModel.DataEventArgs`1"/> instance containing the event data.</param>
		private void TorderelIdentityChanged(object sender, DataEventArgs<TorderelIdentity> e)
        {
            // Events without data are ignored.
            if (e.Data != null)
            {
                changedTorderelIdentities.AddIfNoExists(e.Data.Identifier);
            }
        }

        /// <summary>
		/// Updates the current data with chanded Torderel Identities.
		/// </summary>
		private void UpdateDataWithChangedTorderelIdentitiesOrGroups()
		{
			// Example: two change events for identity A and one group change give the list [A] and
			// a true flag. After this runs, both are cleared.
			try
			{
				policyAdministrationManager.ClearCaches();
				// Loads and binds synchronously on the calling thread, after clearing the caches
				// so the reload reads fresh policy data.
				var newData = userTabeWorkItem.LoadDataAsync();
                userTabeWorkItem.BindData(newData);
            }
			finally
			{
				// The finally block refreshes the resource tab and resets the change state even if
				// the reload throws. A failed reload is then not retried until new events arrive.
				resourceTabeWorkItem.RefreshView(changedTorderelIdentities);
				userTabeWorkItem.RefreshCurrentSubject();
				changedTorderelIdentities.Clear();
				torderelGroupChanged = false;
			}
		}

		/// <summary>Datevs the group changed.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Torderel.Framework.EventModel.DataEventArgs`1"/> instance containing the event data.</param>
		private void TorderelGroupChanged(object sender, DataEventArgs<TorderelGroup> e)
		{
			// Which group changed is not tracked; any group event leads to a full reload on the
			// next activation.
			torderelGroupChanged = true;
		}

		/// <summary>
		/// Datevs the identities group assignment changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Torderel.Framework.EventModel.DataEventArgs`1"/> instance containing the event data.</param>
		private void TorderelIdentitiesGroupAssignmentChanged(object sender, DataEventArgs<IList<string>> e)
		{
            if (e.Data != null)
            {
                // Every identifier in the list is recorded once; a null list is ignored.
                foreach (var identifier in e.Data)
                {
                    changedTorderelIdentities.AddIfNoExists(identifier);
                }
            }
        }

		/// <summary>Creates the rescue program.</summary>
		private void CreateRescueProgram()
		{
            // hat der Benutzer alle in ACM verwendeten Rechte? Dann muß ein Notfall-Programm angeboten werden
            if (Utils.IsIamAdmin)
			{
				// The offer needs three things: an IAM admin, an emergency version in the identity
				// settings, and a positive result when comparing the running version with it.
				if (identityManager.Settings.EmergencyVersion != null)
				{
					if (TorderelVersion.Compare(NukoBase.NukoVersion, identityManager.Settings.EmergencyVersion) > 0)
					{
						// Only a Yes answer creates and runs the rescue work item; any other
						// answer leaves everything unchanged.
						if (messageManager.Show<MessageResult>(MessageIds.RescueExpired) == MessageResult.Yes)
						{
							WorkItems.AddNew<CreateRescueProgramWorkItem>("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.CreateRescueProgramWorkItem").Run();
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the initial active object context.
		/// </summary>
		private void SetInitialActiveObjectContext()
		{
			// create active object containing the context keys currently known from the framework
			var activeObject = new ActiveObjectContext { Key = "TorderelRole", Type = "BROWSING" };
			// the rights of the subject selected on the users page form its role
			activeObject.Data[InternalStaticMethods.TorderelRoleIdentifierKey] = State[UserTabeWorkItem.CurrentUserSubjectIdKey] as string;

			// Enabled and disable actions
			ownContext.ActivateActiveObjects(activeObject);
		}

		/// <summary>
		/// The role of the subject selected on the users page becomes the active object.
		/// </summary>
		[StateChanged(UserTabeWorkItem.CurrentUserSubjectIdKey)]
		public void OnCurrentUserSubjectIdChanged(object sender, StateChangedEventArgs e)
		{
			SetInitialActiveObjectContext();
		}
		
		/// <summary>register for the messagingservice</summary>
		private void RegisterForMessagingService()
		{
			try
			{
				// A PlugInException while loading the plugin is ignored; other exceptions
				// propagate out of Init.
				plugInManager.LoadPlugIn("Torderel.CC.RegisterAppContext");
				plugInManager.ActivatePlugIns();
			}
			catch (PlugInException)
			{
				// plugin isn't necessary
			}

			// The service is resolved without the true flag used elsewhere; registration happens
			// only if a non-null service comes back.
			var registerAppContext = Services.Get<IRegisterAppContext>();
			if (registerAppContext != null)
			{
				ccRegisterContext = registerAppContext.Register("PAK01022", "1.0");
			}
		}
        #endregion private methods

		#region deny templates

		#region UserTabeResource

		// methods needed by window buttons

		/// <summary>Deny</summary>
		public void UserTabeResourceDeny()
		{
			// The rights actions below all forward to the user tab; userTabeWorkItem must already
			// have been created by Show.
			userTabeWorkItem.OnResourceDeny();
		}

		/// <summary>Permit</summary>
		public void UserTabeResourcePermit()
		{
			// False requests a normal permit; UserTabeResourceRestrictedPermit passes true.
			userTabeWorkItem.OnResourcePermit(false);
		}

		/// <summary>RestrictedPermit</summary>
		public void UserTabeResourceRestrictedPermit()
		{
			userTabeWorkItem.OnResourcePermit(true);
		}
		
		/// <summary>Removes the permit.</summary>
		public void UserTabeResourceRemovePermit()
		{
			userTabeWorkItem.OnResourceRemovePermit();
		}

		/// <summary>Removes the deny.</summary>
		public void UserTabeResourceRemoveDeny()
		{
			userTabeWorkItem.OnResourceRemoveDeny();
		}

		/// <summary>Removes all.</summary>
		public void UserTabeResourceRemoveAll()
		{
			// Remove-all maps to removing the rights of the children.
			userTabeWorkItem.OnResourceRemoveRightsOfChildren();
		}

		#endregion UserTabeResource

		#region UserTabeOrdinalEntry

		// set/new
        /// <summary>
		/// Handles onNewOrdinalEntry event.
        /// </summary>
		public void UserTabeOrdinalEntryNew()
		{
			// The ordinal entry actions forward directly to the user tab.
			userTabeWorkItem.OnNewOrdinalEntry();
		}

		/// <summary>
		/// Handles OnChangeOrdinalEntry event.
		/// </summary>
		public void UserTabeOrdinalEntryChange()
		{
			userTabeWorkItem.OnChangeOrdinalEntry();
		}

		/// <summary> Handles OnDeleteOrdinalEntry event.
		/// </summary>
		public void UserTabeOrdinalEntryDelete()
		{
			userTabeWorkItem.OnDeleteOrdinalEntry();
		}

		#endregion

		#region TemplateRole

		/// <summary>Templates are not used any more.</summary>
		public void TemplateRoleDeactivate()
		{
			// Does nothing.
			return;
		}
		
		/// <summary>Templates are not used any more.</summary>
		public void TemplateRoleActivate()
		{
			// Does nothing.
			return;
		}

		/// <summary>Templates are not used any more.</summary>
		public void TemplateShow()
        {
			// Does nothing.
			return;
        }

		/// <summary>Templates are not used any more.</summary>
		public void TemplateRoleEdit()
		{
			// Does nothing.
			return;
		}

        #endregion TemplateRole

		#endregion deny templates

		/// <summary>
		/// Sets the selected tabe.
		/// </summary>
		/// <param name="tabe">The tabe to selected.</param>
		public void SetSelectedTabe(string tabe)
        {
            // The header is stored first, so the next LoadDataAsync and BindData route to the new
            // tab even if none of the branches below matches. Each branch leaves exactly one child
            // with IsSelected true.
            selectedTabe = tabe;
            // The State keeps it too, for the users page's commands, which only that page offers.
            State["Torderel.Security.AccessManagement.SelectedTabe"] = tabe;

			// workaround for AGL problem:
			// tabs are visible as activated though they weren't unselected automatically
			if (tabe.Equals(Common.Header_UserTabe))
			{
			    userTabeWorkItem.IsSelected = true;
				resourceTabeWorkItem.IsSelected = false;
				onlineTabeWorkItem.IsSelected = false;
			}

            if (tabe.Equals(Common.Header_RessourcenTabe))
            {
                if (counterResourceTabeWorkitem == 0)
                {
                    // The first selection of the resource tab loads and binds synchronously on the
                    // calling thread, then moves the counter from 0 to 1.
                    var data = resourceTabeWorkItem.LoadDataAsync();
                    resourceTabeWorkItem.BindData(data);
                    counterResourceTabeWorkitem++;
                }

			    resourceTabeWorkItem.IsSelected = true;
				userTabeWorkItem.IsSelected = false;
				onlineTabeWorkItem.IsSelected = false;
            }

            if (tabe.Equals(Common.Header_OnlineTabe))
            {
                // If the online child does not exist, the method returns before changing any
                // selection flag.
                if (onlineTabeWorkItem == null || counterOnlineTabeWorkitem > 1)
                {
                    return;
                }

				if (counterOnlineTabeWorkitem == 0)
                {
                    // As with the resource tab, the first selection loads and binds synchronously,
                    // and the counter goes from 0 to 1.
                    var data = onlineTabeWorkItem.LoadDataAsync();
                    onlineTabeWorkItem.BindData(data);
                    counterOnlineTabeWorkitem++;
                }

				onlineTabeWorkItem.IsSelected = true;
				resourceTabeWorkItem.IsSelected = false;
				userTabeWorkItem.IsSelected = false;
            }
		}

		/// <summary>
		/// Raises the <see cref="E:System.ComponentModel.IComponent.Disposed"/> event.
		/// </summary>
		/// <param name="args">An <see cref="T:System.ComponentModel.CancelEventArgs"/> containing the event data.</param>
		protected override void OnTerminating(CancelEventArgs args)
		{
			// Removes the same seven handlers that CreateWorkItems added, before the base
			// termination runs.
			iamManager.TorderelIdentityChanged -= TorderelIdentityChanged;
			iamManager.TorderelIdentitiesChanged -= TorderelIdentitiesGroupAssignmentChanged;
			iamManager.TorderelIdentityGroupAssignmentChanged -= TorderelIdentityChanged;
			iamManager.TorderelIdentityRemoved -= TorderelIdentityChanged;
			iamManager.TorderelGroupAdded -= TorderelGroupChanged;
			iamManager.TorderelGroupChanged -= TorderelGroupChanged;
			iamManager.TorderelGroupRemoved -= TorderelGroupChanged;

			base.OnTerminating(args);
		}
		
		/// <summary>Preselect groups.</summary>
		private void PreselectGroups()
		{
            // Preset selectedGroups with persisting data from identity management state
			if (selectedIdentifiersExchanger.AreSelectedIdentifiersUpdated(IamTargetWorkItems.IdentityManagement))
			{
                // Updated identifiers from the identity management side replace the kept list;
                // otherwise the previous list stays.
                selectedGroups = selectedIdentifiersExchanger.ReceiveSelectedIdentifiers(IamTargetWorkItems.IdentityManagement).ToList();
			}

			if (selectedGroups.Any())
            {
				// Only the first identifier is written. For example, a received [G1, G2] sets G1.
				// An empty list leaves the user tab's State unchanged.
				userTabeWorkItem.State["Torderel.Security.AccessManagement.SelectedSubjectInIdentityManagement"] = selectedGroups.First();
            }
		}
		
        /// <summary>
        /// This struct will be used to transport the loaded data from
        /// the <see cref="MainWorkItem.LoadDataAsync"/> method to
        /// the <see cref="MainWorkItem.BindData"/> method.
        /// </summary>
 		private struct AsyncLoadedData
        {
            /// <summary>
            /// Filled only for the user tab and used by BindData for the manipulation check.
            /// </summary>
            public TorderelIdentities TorderelIdentities;
            /// <summary>
            /// The user tab's policy data, or null when the child returned another type.
            /// </summary>
            public PolicyOverview DsSubjects;
		}
	}
}
