using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

using Torderel.Framework.ConfigurationModel;
using Torderel.Framework.Security;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.StateModel;
using Torderel.Framework.EventModel;
using Torderel.Framework.Messages;
using Torderel.Framework.ResourceDataModel;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.Validation;

namespace Torderel.Security.IdentityManagement.Presentation
{
	public sealed class OptionsController : Controller, INotifyPropertyChanged, IBuilderAware
	{
		#region Fields

		/// <summary>
		/// Filled on first use by MessageManager and kept for the controller's lifetime.
		/// </summary>
		private IMessageManager messageManager;

	    /// <summary>
	    /// Cache for NukoProvider; it stays null while no matching provider exists, so the lookup
	    /// is repeated on each access until one is found.
	    /// </summary>
	    private IdentityProviderInfo nukoProvider;

	    private ReadOnlyCollection<string> universalGroupNames;

        private IIamEnvironment iamEnvironment;

	    /// <summary>
	    /// Null until first read or until EnableHiddenCheckboxes assigns it; the getter turns null
	    /// into false.
	    /// </summary>
	    private bool? newWindowsProviderVisible;

        /// <summary>
        /// Backing field for IsServiceFunctionsActivatedCheckboxVisible; it stays false unless
        /// EnableHiddenCheckboxes sets it.
        /// </summary>
        private bool isServiceFunctionsActivatedCheckboxVisible = false;

		#endregion

		#region Events

		/// <summary>
		/// Published under the named event topic so subscribers elsewhere receive it; only
		/// ShowTurnedOffMessages raises it.
		/// </summary>
		[EventPublication("Torderel.Security.IdentityManagement.ShowTurnedOffMessages")]
		public event EventHandler ShowMessages;

		#endregion
        
		#region Properties

	    [ServiceDependency]
	    public IInternalIdentityManager IdentityManager { get; set; }

	    [ServiceDependency]
	    public IIamManager IamManager { get; set; }

	    [ServiceDependency]
	    public IConfigurationManager ConfigurationManager { get; set; }

        [ServiceDependency]
        public IResourceDataManager ResourceDataManager { get; set; }

		private bool IsWinNTUser
		{
			get
		    {
			    var result = false;
			    var principal = Thread.CurrentPrincipal as TorderelPrincipal;
                if (principal != null &&principal.WindowsProvider != null &&  principal.WindowsProvider.StartsWith("WinNT://"))
			    {
			        result = true;
			    }
				return result;
			}
		}

		/// <summary>
		/// A non-empty filter must consist of parenthesized expressions, each with "=". Null or
		/// empty passes.
		/// </summary>
		[CustomValidator(typeof(OptionsValidator), "LdapFilterValid", CustomValidationCreationType.Customized, 
            ValidationNullable = true,
            ValidationMessageId = "IMU00800")]
		public string LdapFilter
		{
			get { return State["Torderel.Security.IdentityManagement.Options.LdapFilter"] as string; }
			set { State["Torderel.Security.IdentityManagement.Options.LdapFilter"] = value; }
		}

		/// <summary>
		/// All three validators must pass. A null value fails the not-null check, and "" fails the
		/// minimum length of 1 even though the custom container check would accept it.
		/// </summary>
		[ValidatorComposition(CompositionType.And, CompositionResultStyle.All,
			ValidationNullable = false)]
		[NotNullValidator(ValidationNullable = true, ValidationMessageId = "IMU00892")]
		[StringLengthValidator(1, int.MaxValue, ValidationNullable = true, ValidationMessageId = "IMU00892")]
		[CustomValidator(typeof(OptionsValidator), "ParentContainerExists", CustomValidationCreationType.Customized,
            ValidationNullable = true,
            ValidationMessageId = "IMU00800")]
		public string ParentContainer
		{
			get { return State["Torderel.Security.IdentityManagement.Options.AdTargetContainer"] as string; }
			set { State["Torderel.Security.IdentityManagement.Options.AdTargetContainer"] = value; }
		}

		public bool ParentContainerVisible
		{
			get
			{

                // The container field is shown only when the AD provider exists and is available.
                if (AdProviderInfo == null || !AdProviderInfo.Available)
                {
                    return false;
                }
                // With more than one LDAP filter entry there is no single target container, so the
                // field is hidden.
                if (IdentityManager.Settings.GetLdapFilterEntries().Count > 1)
                {
                    return false;
                }
                return Utils.GetIamRole(false).Effective().HasFlag(IamRole.IamServer) && !IsWinNTUser;
			}
		}

		[State("Torderel.Security.IdentityManagement.Options.OuContainers")]
		public ReadOnlyCollection<string> OuContainers { get; private set; }

		[State("Torderel.Security.IdentityManagement.Options.AdProviderInfo")]
		public IdentityProviderInfo AdProviderInfo { get; set; }

		[CustomValidator(typeof(OptionsValidator), "GroupNameExistsMultiDomain", CustomValidationCreationType.Customized, 
            ValidationNullable = true,
            ValidationMessageId = "IMU00893")]
		[CustomValidator(typeof(OptionsValidator), "GroupNameExistsSingleDomain", CustomValidationCreationType.Customized,
            ValidationNullable = true,
            ValidationMessageId = "IMU00896")]
		public string UniversalGroupName
		{
			get { return State["Torderel.Security.IdentityManagement.UniversalGroupName"] as string; }
			set { State["Torderel.Security.IdentityManagement.UniversalGroupName"] = value; }
		}

		[State("Torderel.Security.IdentityManagement.UniversalGroupNames")]
		public ReadOnlyCollection<string> UniversalGroupNames
		{
			get 
            { 
				return universalGroupNames;
			}
			set 
            { 
				universalGroupNames = value;
				RaisePropertyChangedEvent("UniversalGroupNames");
			}
		}

		/// <summary>
		/// Runs on the UI thread when the shared state entry changes. A null or empty list is
		/// ignored, so the previously shown names stay in place instead of being cleared.
		/// </summary>
		[StateChanged("Torderel.Security.IdentityManagement.UniversalGroupNames", ThreadOption.UserInterface)]
		public void OnUniversalGroupNamesStateChanged(object sender, StateChangedEventArgs e)
		{
			var groupNames = e.NewValue as ReadOnlyCollection<string>;

		    if (groupNames == null)
                return;

            if (groupNames.Count != 0)
		    {
		        UniversalGroupNames = groupNames;
		    }
		}



		public bool SwitchSingleMultiDomainVisible
		{
			get { return Utils.GetIamRole(false).Effective().HasFlag(IamRole.IamServer); }
		}

		public bool UniversalGroupNameVisible
		{
			get { return Utils.GetIamRole(false).Effective().HasFlag(IamRole.IamServer) && !IsWinNTUser; }
		}

        public bool UniversalGroupNameEnabled
        {
            // Editing is blocked when either the provider policy or the administrator's own
            // AdReadOnly setting marks the directory read-only. Because ConfigFileAdReadOnly
            // defaults to true on missing data, the field is disabled whenever AdProviderInfo is
            // null.
            get { return !(ConfigFileAdReadOnly || AdReadOnly); }
        }

		public bool AutomaticTorderelUserCreationAllowed
		{
			get
			{
				object obj = State["Torderel.Security.IdentityManagement.Options.AutomaticTorderelUserCreationAllowed"];
				// A missing or non-bool entry counts as true, so creation is allowed by default.
				return !(obj is bool) || (bool)obj;
			}
			set
			{
				State["Torderel.Security.IdentityManagement.Options.AutomaticTorderelUserCreationAllowed"] = value;
				RaisePropertyChangedEvent("AutomaticTorderelUserCreationAllowed");
			}
		}

		public bool AutomaticTorderelUserCreationAllowedVisible
		{
			get { return Utils.GetIamRole(false).Effective().HasFlag(IamRole.IamServer); }
		}

		public bool NukoSync
		{
			get 
			{
				object obj = State["Torderel.Security.IdentityManagement.Options.NukoSync"];
				// Same default as above: synchronisation is on unless the state entry holds false.
				return !(obj is bool) || (bool)obj;
			}
			set 
            { 
				State["Torderel.Security.IdentityManagement.Options.NukoSync"] = value;
				RaisePropertyChangedEvent("NukoSync");
			}
		}

		public bool NukoSyncVisible
		{
			get { return Utils.GetIamRole(false).Effective().HasFlag(IamRole.IamServer); }
		}

		public bool MultiDomainEnvironmentVisible
		{
			get
			{
                if (AdProviderInfo == null)
                {
                    return false;
                }
				if (!IsWinNTUser)
				{
					return false;
				}
				if (!(Utils.GetIamRole(false).Effective().HasFlag(IamRole.ActiveDirectory)))
				{
					return false;
				}
				return true;
			}
		}

		public bool MultiDomainEnvironment
		{
			get
			{
				object obj = State["Torderel.Security.IdentityManagement.Options.MultiDomainEnvironment"];
				// Unlike most switches here, a missing entry means false, which gives
				// single-domain mode. OptionsValidator uses this value to choose which group-name
				// check runs.
				return (obj is bool && (bool)obj);
			}
			set 
            { 
				State["Torderel.Security.IdentityManagement.Options.MultiDomainEnvironment"] = value;
				RaisePropertyChangedEvent("MultiDomainEnvironment");
			}
		}

		public bool CascadingBaseIdentityDelete
		{
			get
			{
				object obj = State["Torderel.Security.IdentityManagement.Options.CascadingBaseIdentityDelete"];
				// Read-only; a missing entry counts as true.
				return !(obj is bool) || (bool)obj;
			}
		}

		public bool CascadingBaseIdentityUpdate
		{
			get
			{
				object obj = State["Torderel.Security.IdentityManagement.Options.CascadingBaseIdentityUpdate"];
				// Read-only; a missing entry counts as true.
				return !(obj is bool) || (bool)obj;
			}
		}

		public DataTable NukoRightLogicTable
		{
            get 
            {
                // Builds the selectable rows. Standard is always offered, and AllowLogic only when
                // NukoProvider reports it as available.
                var allowedValues = new List<string>();
                allowedValues.Add(NukoRightsLogic.Standard.ToString());
                if (Utils.IsAllowLogicAvailable(NukoProvider))  
                {
                    allowedValues.Add(NukoRightsLogic.AllowLogic.ToString());
                }
                return InternalStaticMethods.GetDataTableFromEnum(typeof(NukoRightsLogic), ResourceDataManager, allowedValues);
                
            }    
		}

		public NukoRightsLogic DefaultNukoRightsLogic
		{
			get
			{
				// Direct unboxing: this throws if the state entry is missing or does not hold a
				// NukoRightsLogic.
				return (NukoRightsLogic)State["Torderel.Security.IdentityManagement.Options.DefaultNukoRightsLogic"];
			}
			set
			{
                // Checked in this order. Without allow logic, every value except Legacy is
                // rejected. With allow logic, Standard is still rejected. For example,
                // StandardAndAllowLogic without allow logic hits the first throw, and Standard
                // with allow logic hits the second. Nothing is stored when either throws.
                if (!Utils.IsAllowLogicAvailable(NukoProvider) && (value != NukoRightsLogic.Legacy))
                {
                    throw new IamBaseException(
                        string.Format("Das Freigabeprinzip ist nicht installiert. Die standardmäßige Rechtelogic kann nicht auf '{0}' gesetzt werden",
                            value.ToString()));
                }
                if (value == NukoRightsLogic.Standard)
                {
                    throw new IamBaseException(
                        string.Format("Die standardmäßige Rechtelogic kann nicht auf '{0}' gesetzt werden. Verwenden Sie stattdessen '{1}' oder '{2}'.", value, NukoRightsLogic.StandardAndAllowLogic, NukoRightsLogic.AllowLogic));

                }
				State["Torderel.Security.IdentityManagement.Options.DefaultNukoRightsLogic"] = value;
                RaisePropertyChangedEvent("DefaultNukoRightsLogic");
			}
		}

        public bool DefaultNukoRightsLogicVisible
        {
            get 
            {
                // Hidden when policy management is active, when the role lacks IamServer, or when
                // allow logic is unavailable. Each check returns early.
                if (IamEnvironment.PolicyManagementActive())
                {
                    return false;
                }
                if (!Utils.GetIamRole(false).Effective().HasFlag(IamRole.IamServer))
			    {
				    return false;
			    }
                
                if (!Utils.IsAllowLogicAvailable(NukoProvider))
                {
                    return false;
                }
                
                return true;
            }
        }

	    public bool NewWindowsProvider
	    {
	        get
	        {
	            var value = State["Torderel.Security.IdentityManagement.Options.NewWindowsProvider"];
	            // A missing entry means false.
	            return value is bool && (bool)value;
	        }
	        set 
            {
	            State["Torderel.Security.IdentityManagement.Options.NewWindowsProvider"] = value;
				RaisePropertyChangedEvent("NewWindowsProvider");
	        }
	    }

        public bool NewWindowsProviderVisible
        {
            get
            {
                // Without an available AD provider the checkbox is hidden whatever value was set
                // earlier.
                if(this.AdProviderInfo == null || !this.AdProviderInfo.Available)
                {
                    return false;
                }
                if (!this.newWindowsProviderVisible.HasValue)
                {
                    this.newWindowsProviderVisible = false;
                }
                return this.newWindowsProviderVisible.Value;
            }
            // Private: only EnableHiddenCheckboxes changes it. The value is cached in the field
            // and also mirrored into State.
            private set
            {
                this.newWindowsProviderVisible = value;
                this.State["Torderel.Security.IdentityManagement.Options.NewWindowsProviderVisible"] = value;
                this.RaisePropertyChangedEvent("NewWindowsProviderVisible");
            }
        }

        internal void EnableHiddenCheckboxes()
        {
            // Both hidden checkboxes become visible only for identity administrators. For other
            // users this resets them to hidden.
            this.NewWindowsProviderVisible = Utils.IsIdentityAdmin;
            this.IsServiceFunctionsActivatedCheckboxVisible = Utils.IsIdentityAdmin;
        }

        public bool AreServiceFunctionsActivated
        {
            get
            {
                // No default here: the state entry must already hold a bool before the first get
                // or set, or the unboxing throws.
                return (bool)State["Torderel.Security.IdentityManagement.Options.AreServiceFunctionsActivated"];
            }
            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (!object.Equals((bool)State["Torderel.Security.IdentityManagement.Options.AreServiceFunctionsActivated"], value))
                {
                    State["Torderel.Security.IdentityManagement.Options.AreServiceFunctionsActivated"] = value;
                    RaisePropertyChangedEvent("AreServiceFunctionsActivated");
                }
            }
        }

        public bool IsServiceFunctionsActivatedCheckboxVisible
        {
            get
            {
                return this.isServiceFunctionsActivatedCheckboxVisible;
            }
            set
            {
                // PropertyChanged is raised only on an actual change.
                if (!object.Equals(this.isServiceFunctionsActivatedCheckboxVisible, value))
                {
                    this.isServiceFunctionsActivatedCheckboxVisible = value;
                    RaisePropertyChangedEvent("IsServiceFunctionsActivatedCheckboxVisible");
                }
            }
        }
        
		public IMessageManager MessageManager
		{
			get 
			{
				// Resolved lazily from the work item's services and then cached.
				if (messageManager == null)
				{
					messageManager = WorkItem.Services.Get<IMessageManager>();
				}
				return messageManager;
			}
		}

		#endregion
        
		#region Public Methods

		public bool ValidateGroupName(IdentityProviderInfo providerInfo, string groupName)
		{
			// The work item does the real lookup. If it doesn't implement
			// IOptionsRequestProcessor, the name is reported as invalid.
			var presenter = WorkItem as IOptionsRequestProcessor;
			if (presenter == null)
				return false;
			return presenter.ValidateGroupName(providerInfo, groupName);
		}

		#endregion
        
		#region Internal Methods

		internal void ShowTurnedOffMessages()
		{
			RaiseShowMessages();
		}

		#endregion

		#region Private/Protected Methods

		public bool ShowTurnedOffMessagesVisible
		{
			get { return true; }
		}

		private void RaiseShowMessages()
		{
			// Copying the delegate first means a handler removed on another thread between the
			// null check and the call can't cause a null call.
			var eh = ShowMessages;
			if (eh != null)
			{
				eh(this, EventArgs.Empty);
			}
		}

        /// <summary>
        /// Read-only status taken from the AD provider's policy. When the settings select the new
        /// Windows provider, it returns false at once. Otherwise it looks for an "AdReadOnly"
        /// assertion (name compared case-insensitively) and parses its value. Every missing link or
        /// unparsable value yields true. For example, "False" gives false, while "no" or an absent
        /// assertion gives true.
        /// </summary>
        private bool ConfigFileAdReadOnly
        {
            get
            {
                if (AdProviderInfo == null)
                {
                    return true;
                }

                if (IdentityManager.Settings.NewWindowsProvider)
                {
                    return false;
                }

                if (AdProviderInfo.ProviderSpecificData == null)
                {
                    return true;
                }

                if (AdProviderInfo.ProviderSpecificData.ProviderPolicy == null)
                {
                    return true;
                }

                if(AdProviderInfo.ProviderSpecificData.ProviderPolicy.PolicyAssertions == null)
                {
                    return true;
                }

                var assertionTag = AdProviderInfo.ProviderSpecificData.ProviderPolicy.PolicyAssertions.FirstOrDefault(
                    pa => string.Equals(pa.Name, "AdReadOnly", StringComparison.OrdinalIgnoreCase));

                if (assertionTag == null)
                {
                    return true;
                }

                if(assertionTag.Value == null)
                {
                    return true;
                }

                bool returnValue;
                if (bool.TryParse(assertionTag.Value.ToString(), out returnValue))
                {
                    return returnValue;
                }

                return true;
            }
        }

        public bool AdReadOnly
        {
            get
            {
                var value = State["Torderel.Security.IdentityManagement.Options.AdReadOnly"];
                // A missing entry means writable (false).
                return value is bool && (bool)value;
            }
            set
            {
                // Writes are silently dropped while the checkbox is hidden, so the stored value
                // cannot change through a hidden control.
                if (AdReadOnlyVisible)
                {
                    State["Torderel.Security.IdentityManagement.Options.AdReadOnly"] = value;
                    this.RaisePropertyChangedEvent("AdReadOnly");
                }
            }
        }

        public bool AdReadOnlyVisible
        {
            get
            {
                if(this.AdProviderInfo == null || !this.AdProviderInfo.Available)
                {
                    return false;
                }
                return Utils.GetIamRole(false).Effective().HasFlag(IamRole.IamServer) && !IsWinNTUser;
            }
        }

	    public bool MoreThanOneEoDatapath
	    {
	        get
	        {
	            var value = State["Torderel.Security.IdentityManagement.Options.MoreThanOneEoDatapath"];
	            return value is bool && (bool)value;
	        }
	        set 
            {
	            // Ignored unless the ActiveDirectory role is present.
	            if(MoreThanOneEoDatapathVisible)
	            {
	                State["Torderel.Security.IdentityManagement.Options.MoreThanOneEoDatapath"] = value;
				    RaisePropertyChangedEvent("MoreThanOneEoDatapath");    
	            }
	        }
	    }

	    public bool MoreThanOneEoDatapathVisible
        {
	        get { return Utils.GetIamRole(false).Effective().HasFlag(IamRole.ActiveDirectory) ; }
	    }

        public bool AdjustmentWizardAutostart
        {
            get
            {
                // Forced to false whenever policy management is active, whatever is stored.
                // Otherwise a missing entry counts as true.
                if (IamEnvironment.PolicyManagementActive())
                {
                    return false;
                }
                var value = State["Torderel.Security.IdentityManagement.Options.AdjustmentWizardAutostart"];
                return !(value is bool) || (bool)value;
            }
            set
            {
                // Turning autostart on is refused under policy management. Any write is also
                // dropped while the option is hidden.
                if (value && IamEnvironment.PolicyManagementActive())
                {
                    return;
                }
                if(AdjustmentWizardAutostartVisible)
                {
                    State["Torderel.Security.IdentityManagement.Options.AdjustmentWizardAutostart"] = value;
                    RaisePropertyChangedEvent("AdjustmentWizardAutostart");
                }
            }
        }

        public bool AdjustmentWizardAutostartVisible
        {
            get
            {
                if (AdProviderInfo == null || !AdProviderInfo.Available)
                {
                    return false;
                }
                   // Requires an available AD provider, the ActiveDirectory role and no active
                   // policy management.
                   return Utils.GetIamRole(false).Effective().HasFlag(IamRole.ActiveDirectory) &&
                       !IamEnvironment.PolicyManagementActive();
            }
        }

		#endregion

		#region IBuilderAware Members

        /// <summary>
        /// Seeds the group list from State after construction, which also raises PropertyChanged.
        /// The value may be null if State holds no list yet.
        /// </summary>
        public void OnBuiltUp(String id)
        {
            this.UniversalGroupNames = State["Torderel.Security.IdentityManagement.UniversalGroupNames"] as ReadOnlyCollection<string>;
        }

		public void OnTearingDown()
		{
		}

		#endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills the name when none is passed.
		/// </summary>
		private void RaisePropertyChangedEvent([CallerMemberName]string propertyName = "")
		{
		    if (PropertyChanged != null)
		    {
		        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		    }
		}
        #endregion

        #region Private
	    private IdentityProviderInfo NukoProvider
	    {
	        get
	        {
                if (this.nukoProvider == null)
                {
                    // Takes the first provider whose type is Nuko; stays null if there is none.
                    this.nukoProvider = this.IamManager.ProviderInfos.FirstOrDefault(
                        pi => pi.ProviderIdentifier.ProviderType == ProviderType.Nuko);
                }
                return this.nukoProvider;
            }
	    }

        private IIamEnvironment IamEnvironment
        {
            get
            {
                if (iamEnvironment == null)
                {
                    // Created on first use from ConfigurationManager, which must already be
                    // injected by then.
                    iamEnvironment = new IamEnvironment(ConfigurationManager);
                }
                return iamEnvironment;
            }
        }

	    #endregion

    }
}
