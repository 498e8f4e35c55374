/*
 * Shows the controller's password entries in a grid that lists, selects, opens and prints them.
 * OnLoad binds the grid to Controller.PasswordEntries and subscribes to the entry manager's added,
 * updated and deleted events. Those handlers change that list in place and then reselect a row.
 * OnTearingDown removes the subscriptions and saves the column layout. Every selection change ends
 * in GridSelectionChanged, which hands the selected consultant number to the controller's active
 * content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework;
using Torderel.Framework.ActionModel;
using Torderel.Framework.EventModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.ObjectBuilder.Sites;
using Torderel.Framework.PresentationModel.CommandBars;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.SettingsModel;
using Torderel.Framework.Windows.Controls;
using Torderel.Framework.Windows.Forms;
using Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement;
using Torderel.Security.Iam.InternalContracts.Properties;
using Torderel.Arbeitsplatz.Presentation.Common;
using Torderel.Framework.PresentationModel;
using System.Drawing.Design;

namespace Torderel.Security.Dcpm.Presentation
{
	[SmartPart("Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordList")]
	public partial class PasswordListView : SmartPartBase, ISmartPartInfoProvider
	{
		#region Dependencies

		[Dependency(NotPresentBehavior = Torderel.Framework.ObjectBuilder.NotPresentBehavior.CreateNew)]
		public PasswordListController Controller { get; set; }

		[ServiceDependency(Required = true)]
		public ICommandBarManager CommandBarManager { get; set; }

		[ServiceDependency(Required = true)]
		public IActionManager ActionManager { get; set; }

		[ServiceDependency(Required = true)]
		public IPasswordEntryManager PasswordEntryManager { get; set; }

		[ServiceDependency]
		public ISettingsManager SettingsManager { get; set; }
		#endregion

		#region Life Cycle

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// This key names the grid's layout in the settings store and is set before the data
			// source is bound.
			this.grdPasswordList.Key = "Torderel.Security.Dcpm.Presentation.PasswordListView.grdPasswordList";

			// Each handler is removed before it is added, so running OnLoad more than once never
			// attaches a handler twice.
			this.grdPasswordList.InitializeLayout -= GridInitializeLayout;
			this.grdPasswordList.InitializeLayout += GridInitializeLayout;

			this.grdPasswordList.SelectionChanged -= GridSelectionChanged;
			this.grdPasswordList.SelectionChanged += GridSelectionChanged;

			this.grdPasswordList.OwnerWorkItem = this.Controller.WorkItem;
			this.grdPasswordList.DataSource = this.Controller.PasswordEntries;

			this.PasswordEntryManager.PasswordEntryAdded -= PasswordEntryManagerEntryAdded;
			this.PasswordEntryManager.PasswordEntryAdded += PasswordEntryManagerEntryAdded;

			this.PasswordEntryManager.PasswordEntryUpdated -= PasswordEntryManagerEntryUpdated;
			this.PasswordEntryManager.PasswordEntryUpdated += PasswordEntryManagerEntryUpdated;

			this.PasswordEntryManager.PasswordEntryDeleted -= PasswordEntryManagerPasswordEntryDeleted;
			this.PasswordEntryManager.PasswordEntryDeleted += PasswordEntryManagerPasswordEntryDeleted;
		}

		/// <summary>
		/// Unsubscribes from the manager so a torn-down view no longer reacts to entry changes,
		/// then saves the layout before the base teardown runs.
		/// </summary>
		public override void OnTearingDown()
		{
			this.PasswordEntryManager.PasswordEntryAdded -= PasswordEntryManagerEntryAdded;
			this.PasswordEntryManager.PasswordEntryUpdated -= PasswordEntryManagerEntryUpdated;
			this.PasswordEntryManager.PasswordEntryDeleted -= PasswordEntryManagerPasswordEntryDeleted;

			SaveTableLayout();

			base.OnTearingDown();
		}
		#endregion

		#region Data
		private void PasswordEntryManagerEntryAdded(object sender, PasswordEntry e)
		{
			// The new entry is appended and then selected, which also makes it the controller's
			// active content.
			Controller.PasswordEntries.Add(e);
			OnSelectConsultantNumber(sender, new DataEventArgs<int>(e.ConsultantNumber));
		}

		private void PasswordEntryManagerEntryUpdated(object sender, UpdatedPasswordEntryEventArgs e)
		{
			// The entry is found by its number before the change, since an update may change the
			// consultant number itself.
			PasswordEntry passwordEntry = Controller.PasswordEntries.FirstOrDefault(pw => pw.ConsultantNumber == e.OriginalConsultantNumber);
			if (passwordEntry == null)
			{
				return;
			}

			// The fields are copied into the existing object rather than replacing it, so the
			// bound row stays the same and only needs its data reloaded.
			passwordEntry.ConsultantNumber = e.UpdatedPasswordEntry.ConsultantNumber;
			passwordEntry.ConsultantNumberPassword = e.UpdatedPasswordEntry.ConsultantNumberPassword;
			passwordEntry.Comment = e.UpdatedPasswordEntry.Comment;
			passwordEntry.ModifiedDateTime = e.UpdatedPasswordEntry.ModifiedDateTime;
			passwordEntry.ModifiedUsername = e.UpdatedPasswordEntry.ModifiedUsername;

			Controller.UpdateActiveContentWithSelectedConsultantNumber(e.UpdatedPasswordEntry.ConsultantNumber);

			if (grdPasswordList.ActiveRow != null)
			{
				grdPasswordList.ActiveRow.Refresh(RefreshRow.ReloadData, false);
			}
		}

		private void PasswordEntryManagerPasswordEntryDeleted(object sender, int e)
		{
			PasswordEntry passwordEntry = Controller.PasswordEntries.FirstOrDefault(pw => pw.ConsultantNumber == e);

			if (passwordEntry == null)
			{
				return;
			}

			// The deleted row's visible position is captured before removal so that the row moving
			// into its place can be selected. If the number is not among the visible rows, the
			// position stays 0.
			IList<GridRow> visibleRows = grdPasswordList.GetVisibleRows(0);
			int indexVisibleRow = 0;
			for (int i = 0; i <= visibleRows.Count - 1; i++)
			{
				if ((int)visibleRows[i].GridCellsEx["ConsultantNumber"].Value == e)
				{
					indexVisibleRow = i;
					break;
				}
			}

			Controller.PasswordEntries.Remove(passwordEntry);

			// With no entries left there is nothing to select, so the active content is
			// deactivated instead.
			if (!Controller.PasswordEntries.Any())
			{
				Controller.DeactivateActiveContent();
				return;
			}
			
			// Clamps the position when the last row was deleted. With rows 100, 200 and 300,
			// deleting 300 at index 2 leaves two entries, so row 200 at index 1 is selected.
			// Deleting 200 instead selects 300, which is now at index 1.
			if (indexVisibleRow > Controller.PasswordEntries.Count - 1)
			{
				indexVisibleRow = Controller.PasswordEntries.Count - 1;
			}

			int consultantNumber = (int)grdPasswordList.GetRowAtVisibleIndex(indexVisibleRow).GridCellsEx["ConsultantNumber"].Value;
			OnSelectConsultantNumber(sender, new DataEventArgs<int>(consultantNumber));
		}
		#endregion

		#region Selection
		public void OnSelectConsultantNumber(object sender, DataEventArgs<int> e)
		{
			// Searches only the visible rows of the first band; a number that is not visible
			// selects nothing, but the grid still receives focus.
			GridRow rowEntry = grdPasswordList.GetVisibleRows(0).FirstOrDefault(row => (int)row.GridCellsEx["ConsultantNumber"].Value == e.Data);
			if (rowEntry != null)
			{
				rowEntry.Selected = true;
				rowEntry.Activate();
			}

			if (grdPasswordList.CanFocus)
			{
				grdPasswordList.Focus();
			}

			if (grdPasswordList.CanSelect)
			{
				grdPasswordList.Select();
			}

			// Passes the grid's current selection on explicitly, so the controller's active
			// content follows a selection made in code.
			GridSelectionChanged(sender, new SelectionChangedEventArgs(grdPasswordList.Selection));
		}
		#endregion

		#region Printing
		[EventSubscription("Torderel.Security.IdentityManagement.ContentView.PrintPasswords")]
		public void PrintGrid(object sender, EventArgs e)
		{
			PrintPageHeaderFooter pageHeader = new PrintPageHeaderFooter("Liste der Beraternummer-Kennwörter");
			PrintPageHeaderFooter pageFooter = new PrintPageHeaderFooter(string.Empty);
			// The printed result is named after the view title, with a fixed page header and an
			// empty footer.
			this.grdPasswordList.NameOfResult = this.Title;
			this.grdPasswordList.Print(pageHeader, pageFooter, GridPrintMode.PrintedDocument);
		}
		#endregion

		#region OverRides
		public override string Title
		{
			get { return this.windowSmartPartInfo1.Title; }
			set { this.windowSmartPartInfo1.Title = value; }
		}

		public override bool RunCommand(string command, object[] parameters)
		{
			// Only MDIActivated is handled, and every command, known or not, returns true.
			if (string.Equals(command, "MDIActivated"))
			{
				// Fokus in das Grid setzen
				grdPasswordList.Focus();
			}

			return true;
		}
		#endregion

		#region Eventhandler

		private void GridSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Without a selection the active content is left unchanged.
			if (e == null || e.Selection == null)
			{
				return;
			}

			int consultantNumber = 0;
			// When several data rows are selected, the last one in iteration order wins: selecting
			// 100 and 200 passes 200. A selection with no data row passes 0.
			foreach (GridRow row in e.Selection.Rows.Where(row => row.IsDataRow && (row.GridCellsEx["ConsultantNumber"] != null)))
			{
				consultantNumber = (int)row.GridCellsEx["ConsultantNumber"].Value;
			}

			this.Controller.UpdateActiveContentWithSelectedConsultantNumber(consultantNumber);
		}

		/// <summary>
		/// Opens the entry of the first selected row; GrdPasswordListKeyCodeEnterSelectedRow does
		/// the same for the Enter key.
		/// </summary>
		private void GrdPasswordListDoubleClickSelectedRow(object sender, DoubleClickEventArgs e)
		{
			Controller.OpenEntry((int)this.grdPasswordList.Selection.Rows[0].GridCellsEx["ConsultantNumber"].Value);
		}

		private void GridInitializeLayout(object sender, EventArgs e)
		{
			// Reuses the command bar host registered for this work item and creates one under the
			// same key only when none exists yet.
			ICommandBarHost commandBarHost = CommandBarManager.GetHost("Torderel.Security.Dcpm.CommandBarHostPasswordList", Controller.WorkItem);
			if (commandBarHost == null)
			{
				commandBarHost = CommandBarManager.AddNewHost("Torderel.Security.Dcpm.CommandBarHostPasswordList", Controller.WorkItem, "Torderel.Security.Dcpm.CommandBarHostPasswordList");
			}
						
			// ActionManager.QueryStatus runs just before the context menu opens, so action states
			// are queried at that moment.
			commandBarHost.BeforeContextMenuShowing -= CommandBarHostBeforeContextMenuShowing;
			commandBarHost.BeforeContextMenuShowing += CommandBarHostBeforeContextMenuShowing;

			grdPasswordList.CommandBarHostOption = CommandBarHostOption.Host;
			grdPasswordList.CommandBarHost = commandBarHost;
			grdPasswordList.BodyContextMenuKey = "Torderel.Security.Dcpm.SelectedPassword_Template";
			grdPasswordList.OwnerWorkItem = Controller.WorkItem;
			grdPasswordList.DefaultSettingsLoadingOptions = DefaultSettingsLoadingOption.Preferred;
			grdPasswordList.DefaultSettingsContextKey = "TorderelDefaultSettingsConsultantNumberPasswordManager";

			// A stored layout takes precedence; the default column order is applied only when no
			// layout was loaded.
			if (!LoadGridLayout())
			{
				FormatGridDefaults();
			}

			// Captions and the date format are set after any stored layout has been applied.
			FormatGridBasics();
		}

		private void FormatGridBasics()
		{
			grdPasswordList.GetColumn(0, "ConsultantNumber").Caption = Torderel.Security.Dcpm.Presentation.Properties.Resources.ConsultantNumber;
			grdPasswordList.GetColumn(0, "ConsultantNumberPassword").Caption = Torderel.Security.Dcpm.Presentation.Properties.Resources.ConsultantNumberPassword;
			grdPasswordList.GetColumn(0, "Comment").Caption = Torderel.Security.Dcpm.Presentation.Properties.Resources.Comment;
			GridColumn modifiedDateTimeColumn = grdPasswordList.GetColumn(0, "ModifiedDateTime");
			modifiedDateTimeColumn.Caption = Torderel.Security.Dcpm.Presentation.Properties.Resources.ModifiedDateTime;
			// Day, month and year, followed by 24-hour time with seconds.
			modifiedDateTimeColumn.Format = "dd.MM.yyyy HH:mm:ss";
			grdPasswordList.GetColumn(0, "ModifiedUsername").Caption = Torderel.Security.Dcpm.Presentation.Properties.Resources.ModifiedUsername;
		}

		private void FormatGridDefaults()
		{
			grdPasswordList.GetColumn(0, "ConsultantNumber").DisplayIndex = 0;
			grdPasswordList.GetColumn(0, "ConsultantNumberPassword").DisplayIndex = 1;
			grdPasswordList.GetColumn(0, "Comment").DisplayIndex = 2;
			grdPasswordList.GetColumn(0, "ModifiedDateTime").DisplayIndex = 3;
			grdPasswordList.GetColumn(0, "ModifiedUsername").DisplayIndex = 4;
		}

		private void SaveTableLayout()
		{
			GridSettings settings = this.grdPasswordList.SaveSettings(grdPasswordList) as GridSettings;
			// Writes only when the grid produced settings, the optional settings manager is there and
			// both a settings context key and the grid key are present.
			if ((settings != null) && (this.SettingsManager != null) && (this.SettingsManager.ActiveSettingsContextKey != null) && (this.grdPasswordList.Key != null))
			{
				this.SettingsManager.WriteSettings(settings, this.grdPasswordList.Key);
			}
		}

		private void GrdPasswordListKeyCodeEnterSelectedRow(object sender, KeyCodeEnterEventArgs e)
		{
			Controller.OpenEntry((int)this.grdPasswordList.Selection.Rows[0].GridCellsEx["ConsultantNumber"].Value);
		}

		private void CommandBarHostBeforeContextMenuShowing(object sender, DataEventArgs<ICommandBarControlTemplate> e)
		{
			ActionManager.QueryStatus();
		}

		private bool LoadGridLayout()
		{
			// Returns false, which leads to the default column order, when any prerequisite is
			// missing or no settings are stored under this grid key in the active context.
			if ((this.SettingsManager != null) && (this.grdPasswordList != null) && !string.IsNullOrWhiteSpace(this.grdPasswordList.Key) && (this.SettingsManager.ActiveSettingsContextKey != null))
			{
				GridSettings gridSetting = this.SettingsManager.ReadSettings<GridSettings>(this.SettingsManager.ActiveSettingsContextKey, this.grdPasswordList.Key, true, Torderel.Framework.SettingsModel.NotPresentBehavior.Ignore);
				if (gridSetting != null)
				{
					this.grdPasswordList.LoadSettings(this.grdPasswordList, gridSetting);
					return true;
				}
			}

			return false;
		}
		
		#endregion

		#region ISmartPartInfoProvider-Implementierung
		public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
		{
			// Delegates to infoProvider, which the designer fills with windowSmartPartInfo1, the
			// same object that Title reads and writes.
			return this.infoProvider.GetSmartPartInfo(smartPartInfoType);
		}

		#region Implementierung nach dem BCSF-Entwurfsmuster


		public event EventHandler RefreshSmartPartInfo;

		/// <summary>
		/// Raises RefreshSmartPartInfo only when a handler is subscribed.
		/// </summary>
		protected virtual void OnRefreshSmartPartInfo()
		{
			if (RefreshSmartPartInfo != null)
			{
				RefreshSmartPartInfo(this, EventArgs.Empty);
			}
		}

		#endregion

		#region Informationsobjekte
		private SmartPartInfoProvider infoProvider; 
		#endregion
		#endregion

		public PasswordListView()
		{
			InitializeComponent();

			// Runs after InitializeComponent has created windowSmartPartInfo1, so the initial
			// title comes from the resource and Title returns it.
			this.windowSmartPartInfo1.Title = Torderel.Security.Iam.InternalContracts.Properties.Resources.DataCenterPasswordTabTitle;
		}
	}
}
