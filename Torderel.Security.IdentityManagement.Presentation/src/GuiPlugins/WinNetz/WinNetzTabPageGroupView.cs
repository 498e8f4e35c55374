/*
 * Lets a user view and edit the network groups assigned to one identity, inside a tab of the
 * identity editor. Setup waits for the first paint while the groups tab is active. It binds the
 * controller and sets the icons, then runs either a read-only work item or a two-list item
 * selector in the deck workspace, depending on elevation mode, the read-only settings and the
 * user's role. The selector's source list holds the controller's full group list, and groups whose
 * logon name matches an assigned group are also put in the target list. Target changes go back to
 * the controller as additions and removals, and each selector transaction ends by validating
 * AssignedGroups, whose results show as icons on the workspace.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Torderel.ConfigDB.Interfaces;
using Torderel.Framework.Collections;
using Torderel.Framework.EventModel;
using Torderel.Framework.MicroParts.ItemSelector;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.Duration;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.ResourceDataModel;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.Validation;
using Torderel.Framework.WorkItemModel;
using Torderel.Framework.Windows.Controls;
using Torderel.Framework.Windows.Controls.ExtenderProviders;
using Torderel.Framework.Windows.Forms;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.ClientInterfaces.Exceptions;
using Torderel.Security.IdentityManagement.ClientInterfaces.GuiPlugIn;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;
using Torderel.Security.IdentityManagement.DataContracts.Messages;
using Torderel.Security.IdentityManagement.Presentation.GuiPlugins.WinNetz;
using Torderel.Security.IdentityManagement.Presentation.ItemSelector;
using Torderel.Framework.Messages;

#pragma warning disable 1591


namespace Torderel.Security.IdentityManagement.Presentation.GuiPlugins.WinNetz
{
	/// <summary>
	/// The WinNetztabpage is one part of the plugin presentation, 
	/// the group of the tabpage
	/// </summary>
	/// <remarks>The tabpages are designed vertically next to each other, 
	/// but below, the two controls are arranged horizontally. 
	/// The ExtendedTableLayoutPanels adapts proportionately to the form size 
	/// in order to be able to use the maximum space available in the form. 
	/// If the form is too small for all controls, a scrollbar or each pane is available to scroll in any direction.
	/// 
	/// This part of the whole plugin is for handling and showing the groups related informations.
	/// </remarks>
	[SmartPart("Torderel.Security.IdentityManagement.Presentation.GuiPlugins.WinNetz.WinNetzTabPageGroupView")]
	public class WinNetzTabPageGroupView : IdentityGuiTabPagePlugInView, IBuilderAware
	{
		/// <summary>
		/// Backing field for ItemSelectorWorkItem. It stays null until that property is first read,
		/// and from then on it holds the resolved work item.
		/// </summary>
		private IItemSelectorWorkItem itemSelectorWorkItem;
		/// <summary>
		/// Set only when one of the read-only branches of the paint handler runs. OnTearingDown
		/// terminates it.
		/// </summary>
		private UIWorkItem showGroupsReadonlyWorkItem;
		/// <summary>
		/// Guard for LoadAndFillData, so the selector is filled at most once through that method.
		/// </summary>
		private bool isDataAlreadyLoaded = false;
		private IContainer components;
		private ExtendedTableLayoutPanel extendedTableLayoutPanel1;
		/// <summary>
		/// Shows errors on the deck workspace. It and WarningProvider are created in
		/// InitializeComponent, so both exist once the constructor has returned.
		/// </summary>
		internal ExtendedErrorProvider ErrorProvider;
		private MarkerProvider markerProvider1;
		/// <summary>
		/// Shows warnings on the deck workspace. The paint handler switches it to icon display.
		/// </summary>
		internal ExtendedErrorProvider WarningProvider;
		/// <summary>
		/// Hosts whichever work item the paint handler starts, either the read-only group list or
		/// the item selector grid.
		/// </summary>
		private DeckWorkspace winNetzTabPageGroupDeckWorkspace;
		private SmartPartInfoProvider infoProvider;
		private ValidationProvider validationProvider1;
		private ExtendedPanel extendedPanel1;
		/// <summary>
		/// Typed to WinNetzController at design time. It receives the live controller in the paint
		/// handler.
		/// </summary>
		internal BindingSource winNetzControllerBindingSource;

		#region constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="WinNetzTabPageGroupView" /> class.
		/// </summary>
		public WinNetzTabPageGroupView ()
		{
			// Builds the controls, providers and binding source, so the later code can use them
			// without null checks.
			this.InitializeComponent();
		}

		#endregion constructor

		/// <summary>
		/// Dependency Properties
		/// </summary>
		#region IdentityPropertyView

		/// <summary>
		/// Gets or sets the controller.
		/// </summary>
		/// <value>
		/// The controller.
		/// </value>
		[Dependency(NotPresentBehavior = NotPresentBehavior.Ignore)]
		public WinNetzController Controller
		{
			// Injected by the builder and left null if not registered. It must be set before the
			// tab is painted, validated or filled, because that code dereferences it without
			// checks.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the resource data manager.
		/// </summary>
		/// <value>
		/// The resource data manager.
		/// </value>
		[ServiceDependency(Required = true)]
		public IResourceDataManager ResourceDataManager
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the duration service.
		/// </summary>
		/// <value>
		/// The duration service.
		/// </value>
		[ServiceDependency(Required = true)]
		public IDurationService DurationService
		{
			// Used to show the wait cursor while the selector lists are rebuilt.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the message manager.
		/// </summary>
		/// <value>
		/// The message manager.
		/// </value>
		[ServiceDependency(Required = true)]
		public IMessageManager MessageManager
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the work item manager.
		/// </summary>
		/// <value>
		/// The work item manager.
		/// </value>
		[ServiceDependency(Required = true)]
		public IWorkItemManager WorkItemManager
		{
			// Resolves the item selector work item in ItemSelectorWorkItem.
			get;
			set;
		}

		/// <summary>
		/// Gets the item selector work item.
		/// </summary>
		/// <value>
		/// The item selector work item.
		/// </value>
		internal IItemSelectorWorkItem ItemSelectorWorkItem
		{
			get
			{
				if (this.itemSelectorWorkItem == null)
				{
					// Resolved from the controller's work item on the first read and then cached.
					// So Controller and WorkItemManager must already be injected. A null result is
					// not cached, so the next read tries again.
					this.itemSelectorWorkItem = this.WorkItemManager.GetWorkItem<IItemSelectorWorkItem>(this.Controller.WorkItem);
                }
                return this.itemSelectorWorkItem;
            }
		}

		/// <summary>
		/// Sets a reference to the navigation interface.
		/// </summary>
		/// <value>
		/// The navigation interface.
		/// </value>
		public override ExtendedTabInfo ExtendedTabInfo
		{
			// Write-only. It passes the tab info to both providers so their markings can be tied
			// to the tab.
			set 
			{
				if ((this.ErrorProvider != null))
				{
					this.ErrorProvider.ExtendedTabInfo = value;
				}

				if ((this.WarningProvider != null))
				{
					this.WarningProvider.ExtendedTabInfo = value;
				}
			}
		}

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // Setup is deferred from load to the first paint, so none of it runs for a tab that is
            // never shown.
            this.Paint += this.WinNetzTabPageGroupView_Paint;
        }
		
        private void WinNetzTabPageGroupView_Paint(object sender, EventArgs e)
        {
	        // Paints while another tab is active leave the handler attached, so it runs again on a
	        // later paint once the groups tab is active.
	        if (this.Controller.ActiveTabPage != WinNetzTabPage.Groups)
	        {
		        return;
	        }
	        else
	        {
                // remove paint handler, because this event is wired multiple times
                this.Paint -= this.WinNetzTabPageGroupView_Paint;
                
                //Set Owner Workitem for validation
                this.validationProvider1.OwnerWorkItem = this.Controller.WorkItem;

                // Replaces the design-time type with the actual controller, so bindings read and
                // write its values.
                this.winNetzControllerBindingSource.DataSource = this.Controller;
                this.WarningProvider.ErrorTyp = ExtendedErrorProvider.ErrorType.Icon;
                this.WarningProvider.Icon = ClientInterfaces.Properties.Resources.SI_Warnung;
                this.ErrorProvider.Icon = ClientInterfaces.Properties.Resources.SI_Fehler;
                // Keeps a minimum scroll width of 520 pixels at the preferred height. With
                // AutoScroll on, a narrower tab gets a horizontal scrollbar.
                this.AutoScrollMinSize = new Size(520, this.PreferredSize.Height);

                // The checks run in order: elevation mode, then the read-only flags from the
                // config file or the identity manager settings, then the role checks. For example,
                // an identity admin in elevation mode still gets the read-only list, and any role
                // not named here falls to the final read-only branch.
                if (InternalStaticMethods.IsUserInElevationMode(this.Controller.WorkItem))
	            {
		            this.showGroupsReadonlyWorkItem = this.Controller.ShowGroupsReadOnly(this.winNetzTabPageGroupDeckWorkspace);
	            }
		        else if (this.Controller.ConfigFileAdReadonly || this.Controller.IdentityManager.Settings.AdReadOnly)
	            {
		            this.showGroupsReadonlyWorkItem = this.Controller.ShowGroupsReadOnly(this.winNetzTabPageGroupDeckWorkspace);
	            }
	            else if (Utils.IsIamUserOnly() || Utils.IsIdentityConfirmer || Utils.IsPolicyAdminOnly)
	            {
		            this.showGroupsReadonlyWorkItem = this.Controller.ShowGroupsReadOnly(this.winNetzTabPageGroupDeckWorkspace);
	            }
                else if (Utils.IsIdentityAdmin)
                {
                    // The only path that starts the editable selector. It configures and runs the
                    // selector but does not fill it; FillItemSelectorData does that.
                    this.LoadItemSelectorWorkItem();
                }
                else
                {
                    this.showGroupsReadonlyWorkItem = this.Controller.ShowGroupsReadOnly(this.winNetzTabPageGroupDeckWorkspace);
                }

                // Enables the workspace after either work item has been placed in it.
                this.winNetzTabPageGroupDeckWorkspace.Enabled = true;
	        }
        }

		/// <summary>
		/// Rebuilds the selector when the selection, the assignments or the identity change. It is
		/// subscribed only at the end of FillItemSelectorData, so it reacts only after the first
		/// fill.
		/// </summary>
		private void ControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (string.Equals(e.PropertyName, nameof(WinNetzController.SelectedGroups))
				|| string.Equals(e.PropertyName, nameof(WinNetzController.AssignedGroups))
				|| string.Equals(e.PropertyName, nameof(WinNetzController.BaseIdentity)))
			{
				this.FillItemSelectorData();
			}
		}

		/// <summary>
		/// Validates a member and sets an error information, if necessary
		/// </summary>
		/// <param name="memberName">Name of the member.</param>
		/// <param name="newValue">The new value.</param>
		/// <exception cref="ValidationManagerException">No validation rule found for member
		/// or
		/// Validation not possible due to empty or null value for member</exception>
		public override void ValidateMember(string memberName, object newValue)
		{
			// Nothing is validated without an identity, or when the identity carries a MoveSplit
			// or UndoSplit instruction.
			if (this.Controller.BaseIdentity == null)
			{
				return;
			}

			if (this.Controller.BaseIdentity.Instruction == TorderelProviderInstruction.MoveSplit ||
				this.Controller.BaseIdentity.Instruction == TorderelProviderInstruction.UndoSplit)
			{
				return;
			}

			// A null newValue validates the controller's current member value. Any other value
			// validates that proposed value instead.
			IValidationResultCollection result = newValue == null ? 
                    this.Controller.ValidationManager.ValidateMember(this.Controller, memberName) : 
                    this.Controller.ValidationManager.ValidateMember(this.Controller, memberName, newValue);

            // Only these two members are mapped onto the workspace; results for other members are
            // computed but not shown here. The member's locked state is passed along with the
            // result.
            if (memberName == nameof(WinNetzController.AssignedGroups) ||
				memberName == nameof(WinNetzController.GroupNameUniversalUnchecked))
			{
				GuiPlugInHelper.MapValidationResultToControls(
					result,
					this.Controller.LockedProperties.Contains(memberName),
					this.winNetzTabPageGroupDeckWorkspace,
					this.WarningProvider,
					this.ErrorProvider,
					this.Controller.ValidationMessageMapper);
			}
		}

		/// <summary>
		/// Gets the tab page name.
		/// </summary>
		/// <value>
		/// The tab page name.
		/// </value>
		public override string Key
		{
			get
			{
				// Fixed key that identifies this tab among the plug-in's tab pages.
				return "Torderel.Security.Iam.Presentation.WinNetzTabPageGroup";
			}
		}

		/// <summary>
		/// Set the value for a specific IAM attribute.
		/// </summary>
		/// <param name="iamAttributeName">Name of the IAM attribute.</param>
		/// <param name="attributeValue">The new value.</param>
		public override void SetIamAttribute(string iamAttributeName, object attributeValue)
		{
		}
		#endregion IdentityPropertyView

		#region ValidationProvider Events

		private void ValidationProvider1BindingValidated(object sender, BindingValidatedEventArgs e)
		{
			// Routes the validation provider's binding results to the warning and error providers
			// through the controller's message mapper.
			GuiPlugInHelper.BindingValidated(e, this.WarningProvider, this.ErrorProvider, this.Controller.ValidationMessageMapper);
		}

		#endregion ValidationProvider Events

		/// <summary>
		/// Builds one selector row for a group. The row is immutable and not executable when the
		/// controller has input disabled.
		/// </summary>
		private HierarchicalCollectionItem CreateNewItem(HierarchicalCollection list, BaseIdentity baseIdentity)
		{
			HierarchicalCollectionItem item = new HierarchicalCollectionItem(list) 
                            { Presentation = new ItemSelectorPresentation() };

			if (this.Controller.InputEnabled == false)
			{
				item.Immutable = true;
				item.Executable = false;
			}

			var data = new BaseIdentityItemSelectorData()
			{
				BaseIdentity = baseIdentity
			};

			// fill data from visible attributes:
			// StringProperty0 ist not filled as must filled is automatically set at BaseIdentityItemSelectorData
			// Add StringProperty+[x] depending on count of visible attributes on controller
			for (int i = 1; i < this.Controller.VisibleAttributes.Count; i++)
			{
				// The loop starts at 1 because attribute 0 goes into Presentation.Text further
				// down. Attribute i is written to StringProperty{i} by reflection; with three
				// visible attributes, StringProperty1 and StringProperty2 are set.
				// BaseIdentityItemSelectorData must have a property of each such name, or
				// GetProperty returns null and SetValue throws.
				string stringPropertyName = $"StringProperty{i}";
				IdentityAttributeInfo identityAttributeInfo = this.Controller.VisibleAttributes[i];
				string value = null;
				// A nameless attribute, a missing attribute or a null value leaves the cell null
				// rather than an empty string.
				if (!string.IsNullOrEmpty(identityAttributeInfo.Name) &&
				    baseIdentity.IdentityAttributes[identityAttributeInfo.Name] != null && baseIdentity.IdentityAttributes[identityAttributeInfo.Name].Value != null)
				{
					value = baseIdentity.IdentityAttributes[identityAttributeInfo.Name].Value.ToString();
				}
				data.GetType().GetProperty(stringPropertyName).SetValue(data, value);
			}
			item.Data = data;

			// make sure that visible attribute is filled with data as the attribute at index zero will not be
			// included in the loop before, but at least, in general in presentation the tooltip will use the
			// DistinguishedName otherwise
            if (baseIdentity.IdentityAttributes[this.Controller.VisibleAttributes[0].Name] != null &&
                baseIdentity.IdentityAttributes[this.Controller.VisibleAttributes[0].Name].Value != null)
            {
                // Hint and Text both come from visible attribute 0. If the identity lacks that
                // attribute or its value, both keep their defaults.
                item.Presentation.Hint = string.Format(CultureInfo.InvariantCulture, "Hint: {0}",
                                        baseIdentity.IdentityAttributes[this.Controller.VisibleAttributes[0].Name].Value);
                item.Presentation.Text = 
                    baseIdentity.IdentityAttributes[this.Controller.VisibleAttributes[0].Name].Value.ToString();
            }

			// Rows are made visible explicitly before they are returned to the caller for adding.
			item.Presentation.Visible = true;

			return item;
		}

		private void LoadItemSelectorWorkItem()
		{
            /**
             * Der Workitem hier soll alle Ad-Gruppen laden - wenn er im FillItemSelectorData läd, dann blockiert der GUI-Thread.
             * Hier wird nun ein neuer Thread gestartet, der alle AD-Gruppen läd. Dabei wird kein Datenbindung in diesem Thread durchgeführt
             * sondern das Array der ADGruppen in ein Feld gespeichert, da sonst NotSupportedExceptions geworfen werden.
             * Ist aber auch sinnvoll ansonsten, da hier die Datenbindung nur unnötig Zeit kostet.
             * Durch den MT start wird aber die Zeit zum Start des Threads nicht geblockt, erst der Enumerator blockiert.
             * Dadurch kann alles um diesen Thread herum abgearbeitet werden, ex. all UI-Elemente der itemSelectorWorkItem.
             * Erst wenn die FillItemSelectorData dann ausgeführt wird, wird auf den Thread gewartet und dann in der GUI gefüllt.
             * War zwar schon vorher so, aber dann blockiert der Thread schon kurz vorher - durch den erneuten prefill der iSWI.
             * Jetzt sollte es kontinuierlich laden, was die Wartezeiten defintiv verkürzt.
             */
            Thread LoadADGroups = new Thread(() =>
            {
                var ad = this.Controller.AllAdGroups;
                return;
            });
            LoadADGroups.Name = "LoadAllAdGroups-Thread";
            // A new Thread is a foreground thread by default. Starting it before the selector
            // setup lets the read overlap with the UI work below.
            LoadADGroups.Start();

            // Both status captions use the same resource.
            this.ItemSelectorWorkItem.DataItem.SourceHeader = Resource.CaptionAvailableGroups;
			this.ItemSelectorWorkItem.DataItem.SourceStatus = Resource.CaptionNumbersOfGroupsChosen;
			this.ItemSelectorWorkItem.DataItem.TargetHeader = Resource.CaptionChosenGroups;
			this.ItemSelectorWorkItem.DataItem.TargetStatus = Resource.CaptionNumbersOfGroupsChosen;
			// The flags are ORed onto the work item's existing options. FillItemSelectorData later
			// clears CanShowOnlyAssignedOnDemand for the duration of a fill and then restores it.
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanChangeTargetItems;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanMoveItemsUpAndDown;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanSortTargetItems;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanShowOnlyAssignedOnDemand;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.ShowGrapeOfGrape;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanShrinkGrapePath;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanSearch;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanMultiSelect;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanHide;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanExpand;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanHideNotUsedRootOnDemand;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanHideComplementSetOnDemand;
			this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.SourceShowHierarchy;

			// Search, source and target lists get identical columns, matching what CreateNewItem
			// writes. Index 0 binds to Presentation.Text and index i binds to
			// Data.StringProperty{i}. For example, three attributes give Presentation.Text,
			// Data.StringProperty1 and Data.StringProperty2, titled with each attribute's alias.
			for (int index = 0; index < this.Controller.VisibleAttributes.Count; index++)
			{
				string stringPropertyName = $"StringProperty{index}";
				IdentityAttributeInfo columnInfo = this.Controller.VisibleAttributes[index];
				if (index == 0)
				{
					this.ItemSelectorWorkItem.DataItem.DataProvider.SearchItems.AddColumn(null, "Presentation.Text", columnInfo.Alias, false);
					this.ItemSelectorWorkItem.DataItem.DataProvider.SourceItems.AddColumn(null, "Presentation.Text", columnInfo.Alias, false);
					this.ItemSelectorWorkItem.DataItem.DataProvider.TargetItems.AddColumn(null, "Presentation.Text", columnInfo.Alias, false);
				}
				else
				{
					this.ItemSelectorWorkItem.DataItem.DataProvider.SearchItems.AddColumn(typeof(BaseIdentityItemSelectorData), $"Data.{stringPropertyName}", columnInfo.Alias, false);
					this.ItemSelectorWorkItem.DataItem.DataProvider.SourceItems.AddColumn(typeof(BaseIdentityItemSelectorData), $"Data.{stringPropertyName}", columnInfo.Alias, false);
					this.ItemSelectorWorkItem.DataItem.DataProvider.TargetItems.AddColumn(typeof(BaseIdentityItemSelectorData), $"Data.{stringPropertyName}", columnInfo.Alias, false);
				}
			}

			// Search matches against Presentation.Text, which is the text of visible attribute 0.
			// Sort index 0 orders both lists by that first column at start.
			this.itemSelectorWorkItem.DefineSearchColumn("Presentation.Text");
			this.ItemSelectorWorkItem.DataItem.InitialSourceSortIndex = 0;
			this.ItemSelectorWorkItem.DataItem.InitialTargetSortIndex = 0;

            // Runs the horizontal grid smart part in the deck workspace with the options collected
            // above.
            this.ItemSelectorWorkItem.Run(this.winNetzTabPageGroupDeckWorkspace, this.ItemSelectorWorkItem.Options, "Torderel.Framework.MicroParts.ItemSelector.ItemSelectorHorizontalGridSmartPart");
		}

		private void FillItemSelectorData()
		{
			if (this.ItemSelectorWorkItem == null)
			{
				return;
			}

			// The wait cursor is set after the null check; ResetBehavior at the end clears it.
			this.DurationService.SetBehavior(Behavior.WaitCursor);

			// The three handlers are detached before the lists are cleared and refilled. Otherwise
			// the refill would report each target insert to the controller, re-enter through
			// PropertyChanged, and validate halfway through. Removing them here also keeps them
			// attached once each, however often the fill runs.
			this.ItemSelectorWorkItem.DataItem.TargetChange -= this.DataItemOnTargetChange;
			this.Controller.PropertyChanged -= this.ControllerPropertyChanged;
			this.ItemSelectorWorkItem.EndTransaction -= this.ItemSelectorWorkItemEndTransaction;
			this.ItemSelectorWorkItem.RemoveAllItems();
			this.ItemSelectorWorkItem.DataItem.DataProvider.TargetItems.Clear();
			this.ItemSelectorWorkItem.DataItem.DataProvider.SourceItems.Clear();

			bool onlyShowAssignedAndChoosenOnDemand = false;
			// The on-demand filter is switched off while the lists are rebuilt and turned back on
			// at the end, but only if it was set beforehand.
			if (this.ItemSelectorWorkItem.Options.HasFlag(ItemSelectorOptions.CanShowOnlyAssignedOnDemand))
			{
				this.ItemSelectorWorkItem.Options &= ~ItemSelectorOptions.CanShowOnlyAssignedOnDemand;
				onlyShowAssignedAndChoosenOnDemand = true;
			}

			List<HierarchicalCollectionItem> items = new List<HierarchicalCollectionItem>();

            // Enumerating this waits for the group list the loading thread started to fetch.
            IEnumerable<BaseIdentity> allADGroups = this.Controller.AllAdGroups;

            foreach (BaseIdentity baseIdentity in allADGroups)
            {
                HierarchicalCollectionItem seletorItem = this.CreateNewItem(
						this.ItemSelectorWorkItem.DataItem.DataProvider.SourceItems, baseIdentity);

                this.ItemSelectorWorkItem.DataItem.DataProvider.SourceItems.Add(seletorItem);

                // Assignment is matched by IamLogOnName, ignoring case, so "Sales" and "sales"
                // match. An assigned group missing from the full list gets no row and does not
                // appear in the target.
                if (this.Controller.AssignedGroups.Any(assignedGroup =>
                 string.Equals(baseIdentity.IamLogOnName, assignedGroup.IamLogOnName, StringComparison.OrdinalIgnoreCase)))
                {
                    items.Add(seletorItem);
                }
            }

            // All matched rows go into the target in one call, and then both lists are resorted.
            this.ItemSelectorWorkItem.InsertItems(false, null, items.AsReadOnly());
			this.ItemSelectorWorkItem.ResortSourceList();
			this.ItemSelectorWorkItem.ResortTargetList();

			if (onlyShowAssignedAndChoosenOnDemand)
			{
				this.ItemSelectorWorkItem.Options |= ItemSelectorOptions.CanShowOnlyAssignedOnDemand;
			}

			// Reattaches the handlers detached at the start, now that the lists hold the
			// controller's current state.
			this.ItemSelectorWorkItem.DataItem.TargetChange += this.DataItemOnTargetChange;
			this.Controller.PropertyChanged += this.ControllerPropertyChanged;
			this.ItemSelectorWorkItem.EndTransaction += this.ItemSelectorWorkItemEndTransaction;

			this.DurationService.ResetBehavior(Behavior.WaitCursor);
		}

		private void DataItemOnTargetChange(object sender, ItemSelectorCollectionChangeEventArgs e)
		{
			// Rows are skipped unless their data is exactly BaseIdentityItemSelectorData; derived
			// types are skipped too.
			if (e == null || e.Item == null || e.Item.Data.GetType() != typeof(BaseIdentityItemSelectorData))
			{
				return;
			}

			// Additions and removals go to the controller one group at a time. Other change types
			// are ignored and trigger no refresh.
			switch (e.ChangeType)
			{
				case ItemSelectorTargetChangeType.ItemAdded:
					this.Controller.AssignedGroupAdded(((BaseIdentityItemSelectorData)e.Item.Data).BaseIdentity);
					break;
				case ItemSelectorTargetChangeType.ItemsRemoved:
					this.Controller.AssignedGroupRemoved(((BaseIdentityItemSelectorData)e.Item.Data).BaseIdentity);
					break;
			}

			if (e.ChangeType == ItemSelectorTargetChangeType.ItemAdded ||
				e.ChangeType == ItemSelectorTargetChangeType.ItemsRemoved)
			{
				// Both lists are redrawn after a change so that source markings and target counts
				// follow the moved item.
				this.ItemSelectorWorkItem.DoUpdateSourceUserInterface();
				this.ItemSelectorWorkItem.DoUpdateTargetUserInterface();
			}
		}

		private void ItemSelectorWorkItemEndTransaction(object sender, DataEventArgs<ItemSelectorTransactionType> e)
		{
			// Passing null validates the controller's current AssignedGroups after each selector
			// transaction.
			this.ValidateMember(nameof(WinNetzController.AssignedGroups), null);
		}

		/// <summary>
		/// Loads the data for this tab and fills the controls. This method is called lazy when the tab becomes
		/// active firstly and data should be loaded. This is necessary to speed up plugin loading time.
		/// </summary>
		public void LoadAndFillData()
		{
			// The flag is set only after a successful fill, so if FillItemSelectorData throws, a
			// later call tries again.
			if (this.isDataAlreadyLoaded)
			{
				return;
			}

			this.FillItemSelectorData();

			this.isDataAlreadyLoaded = true;
		}

		/// <summary>
		/// Gets or sets the plug in view.
		/// </summary>
		/// <value>
		/// The plug in view.
		/// </value>
		public override IdentityGuiPlugInView GuiPlugIn { get; set; }

		/// <summary>
		/// Tools the strip error drop down tool strip item clicked.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ExtendedDataEventArgs{Control, ToolStripItem, String}"/> instance containing the event data.</param>
		internal void ToolStripErrorDropDownToolStripItemClicked(object sender, ExtendedDataEventArgs<Control, ToolStripItem, string> e)
		{
		}
		
		/// <summary>
		/// Maps the validation result to controls.
		/// </summary>
		/// <param name="validationResult">The validation result.</param>
		public override void MapValidationResultToControls(
			IValidationResultCollection validationResult)
		{
			// Clears the provider texts first, then shows the AssignedGroups results, then the
			// GroupNameUniversalUnchecked results. Results for any other item are ignored.
			// Disabled input is passed as the locked state.
			GuiPlugInHelper.RemoveErrorProviderText(this.winNetzTabPageGroupDeckWorkspace, this.WarningProvider, this.ErrorProvider);
			GuiPlugInHelper.SetProvidersForControl(this.winNetzTabPageGroupDeckWorkspace,
                                !this.Controller.InputEnabled,
                                (from vr in validationResult
                                 select vr).Where(vr => vr.ValidationItemName.Equals(nameof(WinNetzController.AssignedGroups))).ToList(),
                                this.WarningProvider,
                                this.ErrorProvider,
                                this.Controller.ValidationMessageMapper);
            GuiPlugInHelper.SetProvidersForControl(this.winNetzTabPageGroupDeckWorkspace,
                                !this.Controller.InputEnabled,
                                (from vr in validationResult
                                 select vr).Where(vr => vr.ValidationItemName.Equals(nameof(WinNetzController.GroupNameUniversalUnchecked))).ToList(),
                                this.WarningProvider,
                                this.ErrorProvider,
                                this.Controller.ValidationMessageMapper);
        }

		#region IBuilderAware

		/// <summary>
		/// called for the built up event
		/// </summary>
		/// <param name="id">The id.</param>
		public void OnBuiltUp(string id)
		{
		}

		/// <summary>
		/// called for the tearing down event
		/// </summary>
		public void OnTearingDown()
		{
			// Each work item is terminated unless it is already terminated. The casts require both
			// objects to be WorkItem instances.
			if (this.ItemSelectorWorkItem != null && ((WorkItem)this.ItemSelectorWorkItem).Status != WorkItemStatus.Terminated)
            {
                ((WorkItem)this.ItemSelectorWorkItem).Terminate();
            }

            if (this.showGroupsReadonlyWorkItem != null && ((WorkItem)this.showGroupsReadonlyWorkItem).Status != WorkItemStatus.Terminated)
            {
                ((WorkItem)this.showGroupsReadonlyWorkItem).Terminate();
            }
        }

        #endregion IBuilderAware

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// The providers, panel and binding source were created with this container, so
			// disposing it releases them.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Places the deck workspace in the centre cell of a table with 10-pixel margins, inside a
		/// grey panel. The error and warning icons sit at the workspace's top right with -16
		/// padding, which draws them inside its corner.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(WinNetzTabPageGroupView));
			this.extendedTableLayoutPanel1 = new ExtendedTableLayoutPanel();
			this.winNetzTabPageGroupDeckWorkspace = new DeckWorkspace();
			this.markerProvider1 = new MarkerProvider();
			this.infoProvider = new SmartPartInfoProvider();
			this.validationProvider1 = new ValidationProvider(this.components);
			this.extendedPanel1 = new ExtendedPanel(this.components);
			this.winNetzControllerBindingSource = new BindingSource(this.components);
			this.WarningProvider = new ExtendedErrorProvider(this.components);
			this.ErrorProvider = new ExtendedErrorProvider(this.components);
			this.extendedTableLayoutPanel1.SuspendLayout();
			((ISupportInitialize)this.markerProvider1).BeginInit();
			((ISupportInitialize)this.validationProvider1).BeginInit();
			((ISupportInitialize)this.extendedPanel1).BeginInit();
			this.extendedPanel1.SuspendLayout();
			((ISupportInitialize)this.winNetzControllerBindingSource).BeginInit();
			((ISupportInitialize)this.WarningProvider).BeginInit();
			((ISupportInitialize)this.ErrorProvider).BeginInit();
			this.SuspendLayout();
			// 
			// extendedTableLayoutPanel1
			// 
			this.extendedTableLayoutPanel1.AutoSize = true;
			this.extendedTableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.extendedTableLayoutPanel1.BackColor = SystemColors.Control;
			this.extendedTableLayoutPanel1.ColumnCount = 3;
			this.extendedTableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
			this.extendedTableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.extendedTableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
			this.extendedTableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.Controls.Add(this.winNetzTabPageGroupDeckWorkspace, 1, 1);
			this.extendedTableLayoutPanel1.Dock = DockStyle.Fill;
			this.extendedTableLayoutPanel1.Location = new Point(0, 0);
			this.extendedTableLayoutPanel1.Name = "extendedTableLayoutPanel1";
			this.extendedTableLayoutPanel1.RowCount = 3;
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.extendedTableLayoutPanel1.Size = new Size(551, 415);
			this.extendedTableLayoutPanel1.TabIndex = 0;
			this.extendedTableLayoutPanel1.TabStop = true;
			// 
			// winNetzTabPageGroupDeckWorkspace
			// 
			this.winNetzTabPageGroupDeckWorkspace.Dock = DockStyle.Fill;
			this.WarningProvider.SetIconAlignment(this.winNetzTabPageGroupDeckWorkspace, ErrorIconAlignment.TopRight);
			this.ErrorProvider.SetIconAlignment(this.winNetzTabPageGroupDeckWorkspace, ErrorIconAlignment.TopRight);
			this.ErrorProvider.SetIconPadding(this.winNetzTabPageGroupDeckWorkspace, -16);
			this.WarningProvider.SetIconPadding(this.winNetzTabPageGroupDeckWorkspace, -16);
			this.winNetzTabPageGroupDeckWorkspace.Location = new Point(13, 13);
			this.winNetzTabPageGroupDeckWorkspace.Name = "winNetzTabPageGroupDeckWorkspace";
			this.winNetzTabPageGroupDeckWorkspace.Size = new Size(525, 389);
			this.winNetzTabPageGroupDeckWorkspace.TabIndex = 0;
			this.winNetzTabPageGroupDeckWorkspace.TabStop = false;
			this.winNetzTabPageGroupDeckWorkspace.Text = "WinNetzTabPageGroupDeckWorkspace";
			this.winNetzTabPageGroupDeckWorkspace.WorkItem = null;
			this.winNetzTabPageGroupDeckWorkspace.WorkspaceManager = null;
			// 
			// markerProvider1
			// 
			this.markerProvider1.LegacyFieldColor = Color.FromArgb(0, 0, 255);
			this.markerProvider1.NoteFieldColor = Color.FromArgb(0, 128, 0);
			// 
			// validationProvider1
			// 
			this.validationProvider1.ValidateEmptyValues = true;
			this.validationProvider1.BindingValidated += this.ValidationProvider1BindingValidated;
			// 
			// extendedPanel1
			// 
			this.extendedPanel1.BackColor = Color.FromArgb(190, 190, 190);
			this.extendedPanel1.Controls.Add(this.extendedTableLayoutPanel1);
			this.extendedPanel1.Dock = DockStyle.Fill;
			this.extendedPanel1.FixNestedResizing = true;
			this.extendedPanel1.Location = new Point(0, 0);
			this.extendedPanel1.Name = "extendedPanel1";
			this.extendedPanel1.Size = new Size(551, 415);
			this.extendedPanel1.TabIndex = 1;
			// 
			// winNetzControllerBindingSource
			// 
			this.winNetzControllerBindingSource.DataSource = typeof(WinNetzController);
			// 
			// WarningProvider
			// 
			this.WarningProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			this.WarningProvider.ContainerControl = this;
			this.WarningProvider.ErrorTyp = default(ExtendedErrorProvider.ErrorType);
			this.WarningProvider.ExtendedTabInfo = null;
			this.WarningProvider.Icon = (Icon)resources.GetObject("WarningProvider.Icon");
			// 
			// ErrorProvider
			// 
			this.ErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			this.ErrorProvider.ContainerControl = this;
			this.ErrorProvider.ErrorTyp = default(ExtendedErrorProvider.ErrorType);
			this.ErrorProvider.ExtendedTabInfo = null;
			this.ErrorProvider.Icon = (Icon)resources.GetObject("ErrorProvider.Icon");
			// 
			// WinNetzTabPageGroupView
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScroll = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.extendedPanel1);
			this.Name = "WinNetzTabPageGroupView";
			this.Size = new Size(551, 415);
			this.extendedTableLayoutPanel1.ResumeLayout(false);
			((ISupportInitialize)this.markerProvider1).EndInit();
			((ISupportInitialize)this.validationProvider1).EndInit();
			((ISupportInitialize)this.extendedPanel1).EndInit();
			this.extendedPanel1.ResumeLayout(false);
			this.extendedPanel1.PerformLayout();
			((ISupportInitialize)this.winNetzControllerBindingSource).EndInit();
			((ISupportInitialize)this.WarningProvider).EndInit();
			((ISupportInitialize)this.ErrorProvider).EndInit();
			this.ResumeLayout(false);
		}
    }
}
