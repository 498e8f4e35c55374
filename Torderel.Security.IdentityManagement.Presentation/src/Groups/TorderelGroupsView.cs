/*
 * Shows the predefined groups in a searchable grid inside a list-browser smart part and keeps the
 * grid's selection in step with the controller's SelectedGroupIdentifier in both directions.
 * OnLoad builds the list browser, sets up the grid, binds it to the controller's group
 * presentations and attaches the handlers; OnTearingDown detaches them and saves the column
 * layout. Double-click and Enter run the "Edit.EditEntry" action, the add link starts the
 * controller's add work item, Delete runs the delete action, and the context menu comes from a
 * command bar host created once per work item. Column layout comes from saved settings when there
 * are any, otherwise from fixed widths and order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Torderel.Arbeitsplatz.Presentation.Common;
using Torderel.Arbeitsplatz.Presentation.Common.Smartparts;
using Torderel.Framework.ActionModel;
using Torderel.Framework.EventModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel.CommandBars;
using Torderel.Framework.PresentationModel.Duration;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.SettingsModel;
using Torderel.Framework.Windows.Controls;
using Torderel.Framework.Windows.Forms;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.Iam.InternalContracts.Properties;

namespace Torderel.Security.IdentityManagement.Presentation.Groups
{
    [SmartPart("Torderel.Security.IdentityManagement.Presentation.TorderelGroupsView")]
    public sealed class TorderelGroupsView : SmartPartBase, ISmartPartInfoProvider
    {
        /// <summary>
        /// Key for the command bar host, used both to look up an existing host and to create one,
        /// so each work item has only one.
        /// </summary>
        private const string CommandBarHostKey = "Torderel.Security.IdentityManagement.GroupsCommandBarHost";
        /// <summary>
        /// Column keys of the grid and its search; the Identifier column holds the group GUID as a
        /// string that GetIdentifierFromRow parses.
        /// </summary>
        private const string Identifier = "Identifier";
        private const string GroupName = "GroupName";
        private const string Description = "Description";
        private const string Source = "Source";
        private const string UserCount = "UserCount";

        private IListBrowserSmartPart listBrowserSmartPart;
        private ExtendedGrid grid;
        private readonly ISettingsManager settingsManager;
        private readonly ICommandBarManager commandBarManager;
        private readonly IDurationService durationService;
        private readonly IActionManager actionManager;
        private readonly TorderelGroupsController controller;
        /// <summary>
        /// Set after the first Dispose so that later calls do nothing.
        /// </summary>
        private bool isDisposed;
        private IContainer components;
        private WindowSmartPartInfo windowSmartPartInfo1;
        private SmartPartInfoProvider infoProvider;
        private BindingSource bindingSource1;

        public TorderelGroupsView([Dependency(NotPresentBehavior = Torderel.Framework.ObjectBuilder.NotPresentBehavior.Ignore)] TorderelGroupsController torderelGroupsController,
                               [ServiceDependency] IDurationService durationService,
                               [ServiceDependency] ICommandBarManager commandBarManager,
                               [ServiceDependency] ISettingsManager settingsManager,
                               [ServiceDependency] IActionManager actionManager)
        {
            InitializeComponent();
            this.durationService = durationService;
            this.commandBarManager = commandBarManager;
            this.settingsManager = settingsManager;
            this.actionManager = actionManager;
            this.controller = torderelGroupsController;

            // The title from resources replaces the one set in InitializeComponent, and the tab's
            // Title takes the same value.
            this.windowSmartPartInfo1.Title = Torderel.Security.Iam.InternalContracts.Properties.Resources.TorderelGroupsTabTitle;
            Title = this.windowSmartPartInfo1.Title;
        }

        /// <summary>
        /// Optional injection: it stays null when no action manager is registered, unlike the
        /// actionManager field filled by the constructor.
        /// </summary>
        [ServiceDependency(Required = false)]
        public IActionManager ActionManager { get; set; }

        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            // Delegates to the provider, whose only item is windowSmartPartInfo1, so callers get
            // the window title set in the constructor.
            return this.infoProvider.GetSmartPartInfo(smartPartInfoType);
        }

        public event EventHandler RefreshSmartPartInfo;

        /// <summary>
        /// Runs when the print topic is published: it prints the grid with the list caption as
        /// header, an empty footer and the tab title as the result name.
        /// </summary>
        [EventSubscription("Torderel.Security.IdentityManagement.TorderelGroupsView.PrintGroups")]
        public void PrintGrid(object sender, EventArgs e)
        {
            var headerContent = new PrintPageHeaderFooter(Torderel.Security.IdentityManagement.ClientInterfaces.Resources.Common.ListOfGroupsCaption);
            var footerContent = new PrintPageHeaderFooter(string.Empty);
            this.grid.NameOfResult = Title;
            this.grid.NameOfProgram = Torderel.Security.IdentityManagement.ClientInterfaces.Resources.Common.ProviderBenutzerverwaltung;
            this.grid.Print(headerContent, footerContent, GridPrintMode.Grid);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            listBrowserSmartPart = CreateAndGetListBrowserSmartPart();

            // The add link and its handler are attached only when the controller allows adding
            // groups; otherwise the list browser shows no add link.
            if (this.controller.IsAddTorderelGroupAvailable)
            {
                listBrowserSmartPart.AddNew += OnListBrowserSmartPartAddNew;
                listBrowserSmartPart.AddNewLinkCaption = Resource.AddTorderelGroup;
            }

            listBrowserSmartPart.NewListBrowserResult += OnListBrowserSmartPartNewListBrowserResult;
            listBrowserSmartPart.GridSearchSmartPart.SimpleSearchTextChanged += OnGridSearchSmartPartSimpleSearchTextChanged;
            var control = listBrowserSmartPart as Control;
            if (control != null)
            {
                Controls.Add(control);
                control.Dock = DockStyle.Fill;
            }

            // All event handlers are attached before DataSource is assigned below, so layout and
            // selection handling are in place when rows arrive.
            this.grid = (ExtendedGrid)listBrowserSmartPart.PlatformGrid;
            this.grid.Key = Key;
            this.grid.AutoFitStyle = AutoFitStyle.ExtendLastColumn;
            // One selected row at a time, which is what SelectGroupsInController and
            // SelectGridRows assume.
            this.grid.MultiSelect = false;
            this.grid.SingleBand = true;
            this.grid.InitializeLayout += OnGridInitializeLayout;
            this.grid.SelectionChanged += OnGridSelectionChanged;
            this.grid.Enter += OnGridEnter;
            this.grid.Leave += OnGridLeave;
            this.grid.KeyCodeEnterSelectedRow += OnGridKeyCodeEnterSelectedRow;
            this.grid.KeyDown += OnGridKeyDown;

            this.grid.NoDataPrompt = "Keine TORDEREL-Gruppen vorhanden";
            this.grid.ShowNoDataPrompt = true;
            this.grid.RefreshNoDataPrompt();

            this.controller.PropertyChanged += OnControllerPropertyChanged;

            listBrowserSmartPart.DataSource = this.controller.TorderelGroupPresentations;

            // SelectGridRows after binding marks the group the controller had already selected, if
            // any.
            FireRefreshSmartPartInfo();
            SelectGridRows();
        }

        public override void OnTearingDown()
        {
            // Every handler attached in OnLoad is detached here. The layout is saved before base
            // teardown, while the grid still exists.
            this.controller.PropertyChanged -= OnControllerPropertyChanged;

            listBrowserSmartPart.AddNew -= OnListBrowserSmartPartAddNew;
            listBrowserSmartPart.NewListBrowserResult -= OnListBrowserSmartPartNewListBrowserResult;
            listBrowserSmartPart.GridSearchSmartPart.SimpleSearchTextChanged -= OnGridSearchSmartPartSimpleSearchTextChanged;
            this.grid.InitializeLayout -= OnGridInitializeLayout;
            this.grid.SelectionChanged -= OnGridSelectionChanged;
            this.grid.Enter -= OnGridEnter;
            this.grid.Leave -= OnGridLeave;
            this.grid.KeyCodeEnterSelectedRow -= OnGridKeyCodeEnterSelectedRow;
            this.grid.KeyDown -= OnGridKeyDown;
            SaveTableLayout();
            base.OnTearingDown();
        }

        protected override void Dispose(bool disposing)
        {
            // Guarded so that a second Dispose call neither disposes components again nor calls
            // base.Dispose again.
            if (!this.isDisposed)
            {
                if (disposing && (this.components != null))
                {
                    this.components.Dispose();
                }

                base.Dispose(disposing);
                this.isDisposed = true;
            }
        }

        /// <summary>
        /// Copies the controller's selection onto the grid: the row whose GUID matches is activated
        /// and selected, all others are deselected, so with Guid.Empty no row stays selected.
        /// SelectionChanged is detached meanwhile because each change would call SetSelectedGroup,
        /// which may raise PropertyChanged and come back here.
        /// </summary>
        private void SelectGridRows()
        {
            this.grid.SelectionChanged -= OnGridSelectionChanged;
            foreach (GridRow gridRow in this.grid.GetRows())
            {
                Guid identifier = GetIdentifierFromRow(gridRow);
                if (object.Equals(this.controller.SelectedGroupIdentifier, identifier))
                {
                    gridRow.Activate();
                    gridRow.Selected = true;
                }
                else
                {
                    gridRow.Selected = false;
                }
            }
            this.grid.SelectionChanged += OnGridSelectionChanged;
        }

        /// <summary>
        /// A new search text changes which rows are visible, so the controller gets the selection
        /// and visible count again.
        /// </summary>
        private void OnGridSearchSmartPartSimpleSearchTextChanged(object sender, DataEventArgs<string> e)
        {
            SelectGroupsInController();
        }

        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectGroupsInController();
        }

        /// <summary>
        /// Sends the first selected row's GUID, or Guid.Empty when nothing is selected, with the
        /// number of visible rows in band 0. For example, a search that leaves 3 rows and no
        /// selection sends (Guid.Empty, 3).
        /// </summary>
        private void SelectGroupsInController()
        {
            var firstSelectedRow = this.grid.Selection.Rows.FirstOrDefault();
            Guid identifier = firstSelectedRow != null ? GetIdentifierFromRow(firstSelectedRow) : Guid.Empty;
            this.controller.SetSelectedGroup(identifier, grid.GetVisibleRows(0).Count);
        }

        /// <summary>
        /// Returns Guid.Empty for non-data rows or rows without an Identifier cell; a cell value
        /// that is not a GUID string makes Guid.Parse throw.
        /// </summary>
        private static Guid GetIdentifierFromRow(GridRow gridRow)
        {
            var identifier = Guid.Empty;
            if (gridRow.IsDataRow && (gridRow.GridCellsEx[Identifier] != null))
            {
                identifier = Guid.Parse((string)gridRow.GridCellsEx[Identifier].Value);
            }
            return identifier;
        }

        /// <summary>
        /// Entering and leaving the grid changes what the actions apply to, so the action manager
        /// is asked to refresh their status.
        /// </summary>
        private void OnGridEnter(object sender, EventArgs e)
        {
            this.actionManager.QueryStatus();
        }

        private void OnGridLeave(object sender, EventArgs e)
        {
            this.actionManager.QueryStatus();
        }

        private void OnGridKeyCodeEnterSelectedRow(object sender, KeyCodeEnterEventArgs e)
        {
            StartEditTorderelGroupWorkItem();
        }

        private void OnListBrowserSmartPartAddNew(object sender, EventArgs e)
        {
            StartAddTorderelGroupWorkItem();
        }

        /// <summary>
        /// CancelDurationOnBlur is set only while the controller starts the add work item; the
        /// finally block resets it even when the start throws.
        /// </summary>
        private void StartAddTorderelGroupWorkItem()
        {
            this.durationService.SetBehavior(Behavior.CancelDurationOnBlur);

            try
            {
                this.controller.StartAddTorderelGroupWorkItem();
            }
            finally
            {
                this.durationService.ResetBehavior(Behavior.CancelDurationOnBlur);
            }
        }

        private void OnListBrowserSmartPartNewListBrowserResult(object sender, DataEventArgs<ListBrowserResult> e)
        {
            StartEditTorderelGroupWorkItem();
        }

        /// <summary>
        /// Runs the edit action only if it exists and is both executable and visible, so the user
        /// gets no edit dialog for a group that may not be edited. Duration behavior is handled the
        /// same way as when adding.
        /// </summary>
        private void StartEditTorderelGroupWorkItem()
        {
            this.durationService.SetBehavior(Behavior.CancelDurationOnBlur);
            try
            {
                var action = this.actionManager.GetAction("Edit.EditEntry");
                if (action != null && action.Status.Executable && action.Status.Visible)
                {
                    action.Execute();
                }
            }
            finally
            {
                this.durationService.ResetBehavior(Behavior.CancelDurationOnBlur);
            }
        }

        /// <summary>
        /// Delete runs the delete action whenever it is registered; with no such action the key
        /// does nothing.
        /// </summary>
        private void OnGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                var action = this.actionManager.GetAction("Torderel.Security.IdentityManagement.DeleteTorderelGroup");
                action?.Execute();
            }
        }

        /// <summary>
        /// Nothing is set up while the work item is tearing down. Otherwise the command bar host is
        /// fetched or created once per work item, and the context menu handler is removed and added
        /// again so that repeated layout events never attach it twice.
        /// </summary>
        private void OnGridInitializeLayout(object sender, EventArgs e)
        {
            if (this.controller.WorkItem.Status == Torderel.Framework.WorkItemModel.WorkItemStatus.TearingDown)
            {
                return;
            }

            var commandBarHost = this.commandBarManager.GetHost(CommandBarHostKey, this.controller.WorkItem);

            if (commandBarHost == null)
            {
                commandBarHost = this.commandBarManager.AddNewHost(CommandBarHostKey, this.controller.WorkItem, CommandBarHostKey);
            }

            commandBarHost.BeforeContextMenuShowing -= CommandBarHostBeforeContextMenuShowing;
            commandBarHost.BeforeContextMenuShowing += CommandBarHostBeforeContextMenuShowing;

            this.grid.CommandBarHostOption = CommandBarHostOption.Complex;
            this.grid.CommandBarHost = commandBarHost;
            this.grid.BodyContextMenuKey = "Torderel.Security.IdentityManagement.SelectedTorderelGroupEntryMenu_Template";

            this.grid.OwnerWorkItem = this.controller.WorkItem;
            // Manual loading: saved settings are applied below by LoadGridSettings rather than by
            // the grid on its own.
            this.grid.DefaultSettingsLoadingOptions = DefaultSettingsLoadingOption.Manual;
            this.grid.DefaultSettingsContextKey = "TorderelDefaultSettingsIdm";
            // Captions and alignment are always applied; widths and order only when no saved
            // settings were loaded, so a saved layout is kept.
            FormatGridBasics();
            if (!LoadGridSettings())
            {
                FormatGridColumns();
            }

            // Sorts band 0 again after the layout changes.
            this.grid.RefreshSort(0);
        }

        private void CommandBarHostBeforeContextMenuShowing(object sender, DataEventArgs<ICommandBarControlTemplate> e)
        {
            // Refreshes action status so the menu entries match the current selection before the
            // menu appears.
            ActionManager.QueryStatus();
            AppendDotsToFileNewContextMenuEntry(e);
        }

        /// <summary>
        /// Adds "..." to the "File.New" entry only once: the template keeps its changed text, so
        /// without the EndsWith check every menu opening would add another "...". A null e.Data or
        /// a missing entry leaves the menu unchanged.
        /// </summary>
        private static void AppendDotsToFileNewContextMenuEntry(DataEventArgs<ICommandBarControlTemplate> e)
        {
            var fileItemCommandBarTemplate = e.Data?.ControlTemplates.FirstOrDefault(menuItem => menuItem.Name == "File.New");

            if (fileItemCommandBarTemplate != null && fileItemCommandBarTemplate.Text.EndsWith("...") == false)
            {
                fileItemCommandBarTemplate.Text += "...";
            }
        }

        private IListBrowserSmartPart CreateAndGetListBrowserSmartPart()
        {
            IListBrowserSmartPart result = base.SmartPartManager.AddNewSmartPart<IListBrowserSmartPart>(null, this.controller.WorkItem);
            // Simple search looks only in the group name column.
            result.SetSearchColumnKeys(new[] { GroupName });
            result.FormattedSearchPrompt = Resource.TorderelGroupsView_FormattedSearchPrompt;
            result.AllowComplexSearch = true;
            // Double-clicks raise NewListBrowserResult, which opens the edit action. Enter is
            // mapped to None here because the grid's KeyCodeEnterSelectedRow handler already
            // starts editing, so one key press opens edit only once.
            result.GridDialogEventActionMappings.CellDoubleClickAction = DialogEventActions.TriggerEvent;
            result.GridDialogEventActionMappings.RowDoubleClickAction = DialogEventActions.TriggerEvent;
            result.GridDialogEventActionMappings.CellKeyCodeEnterAction = DialogEventActions.None;
            result.GridDialogEventActionMappings.RowKeyCodeEnterAction = DialogEventActions.None;

            return result;
        }

        private void SaveTableLayout()
        {
            // Writes the layout only when the grid produced GridSettings and both a settings
            // context and a grid key exist; otherwise nothing is saved.
            var settings = grid.SaveSettings(grid) as GridSettings;
            if (settings != null && this.settingsManager.ActiveSettingsContextKey != null && this.grid.Key != null)
            {
                this.settingsManager.WriteSettings(settings, this.grid.Key);
            }
        }

        private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged may arrive on another thread: the call is then sent to the grid's UI
            // thread, which runs this method again there and waits for it to finish. Before the
            // grid has a handle it runs on the calling thread.
            if (this.grid.IsHandleCreated && this.grid.InvokeRequired)
            {
                Action<object, PropertyChangedEventArgs> action = OnControllerPropertyChanged;
                this.grid.Invoke(action, sender, e);
                return;
            }

            switch (e.PropertyName)
            {
                // Only SelectedGroupIdentifier is handled; any other property name throws
                // ArgumentOutOfRangeException.
                case nameof(this.controller.SelectedGroupIdentifier):
                    SelectGridRows();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(e.PropertyName);
            }
        }

        private void FireRefreshSmartPartInfo()
        {
            this.RefreshSmartPartInfo?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Default layout when nothing was saved: Identifier hidden, then name, description and
        /// source at 200 pixels each and user count at 150, 750 in all. With ExtendLastColumn the
        /// user count column, last in display order, takes up any remaining width.
        /// </summary>
        private void FormatGridColumns()
        {
            GetGridColumn(Identifier).Visible = false;
            GetGridColumn(GroupName).Width = 200;
            GetGridColumn(GroupName).DisplayIndex = 0;
            GetGridColumn(Description).Width = 200;
            GetGridColumn(Description).DisplayIndex = 1;
            GetGridColumn(Source).Width = 200;
            GetGridColumn(Source).DisplayIndex = 2;
            GetGridColumn(UserCount).Width = 150;
            GetGridColumn(UserCount).DisplayIndex = 3;
        }

        private void FormatGridBasics()
        {
            GetGridColumn(Identifier).Caption = Resource.GroupIdentifier;
            GetGridColumn(Identifier).DataAlignment = Alignment.Left;
            GetGridColumn(GroupName).Caption = Resource.GroupName;
            GetGridColumn(GroupName).DataAlignment = Alignment.Left;
            GetGridColumn(Description).Caption = Resource.Description;
            GetGridColumn(Description).DataAlignment = Alignment.Left;
            GetGridColumn(Source).Caption = Resource.Source;
            GetGridColumn(Source).DataAlignment = Alignment.Left;
            GetGridColumn(UserCount).Caption = Resource.UserCount;
            // Counts are right-aligned, all text columns left-aligned.
            GetGridColumn(UserCount).DataAlignment = Alignment.Right;
        }

        private GridColumn GetGridColumn(string column)
        {
            // The grid is single band, so every column is looked up in band 0.
            return this.grid.GetColumn(0, column);
        }

        /// <summary>
        /// Returns true only when saved GridSettings were found for this grid key in the active
        /// settings context and applied; a blank key, no active context or no stored settings
        /// return false, and the caller then applies the default widths.
        /// </summary>
        private bool LoadGridSettings()
        {
            var loaded = false;
            if (!string.IsNullOrWhiteSpace(this.grid.Key) && this.settingsManager.ActiveSettingsContextKey != null)
            {
                var gridSettings = this.settingsManager.ReadSettings<GridSettings>(this.settingsManager.ActiveSettingsContextKey,this.grid.Key, useActiveContextOnly:true);
                if (gridSettings != null)
                {
                    this.grid.LoadSettings(this.grid, gridSettings);
                    loaded = true;
                }
            }

            return loaded;
        }

        /// <summary>
        /// Creates the designer components: a window info item whose title the constructor
        /// replaces, the provider holding it, and a binding source typed to the controller; layout
        /// is suspended meanwhile and resumed without a layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.windowSmartPartInfo1 = new WindowSmartPartInfo();
            this.infoProvider = new SmartPartInfoProvider();
            this.bindingSource1 = new BindingSource(this.components);
            ((ISupportInitialize)this.bindingSource1).BeginInit();
            SuspendLayout();
            this.windowSmartPartInfo1.AcceptButton = null;
            this.windowSmartPartInfo1.CancelButton = null;
            this.windowSmartPartInfo1.Description = "";
            this.windowSmartPartInfo1.Title = "TORDEREL-Gruppen";
            this.infoProvider.Items.Add(this.windowSmartPartInfo1);
            this.bindingSource1.DataSource = typeof(TorderelGroupsController);
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "TorderelGroupsView";
            Size = new Size(815, 495);
            ((ISupportInitialize)this.bindingSource1).EndInit();
            ResumeLayout(false);
        }
    }
}
