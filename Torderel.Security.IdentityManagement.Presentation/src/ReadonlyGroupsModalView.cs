/*
 * Shows groups in a read-only grid inside a modal window and keeps the view's size between
 * sessions. OnLoad restores a saved size into the window info. InitGrid then builds a one-table
 * DataSet from the controller's visible attributes (one column each) and groups (one row each). It
 * hands that DataSet to a list browser smart part placed above the buttons. OnTearingDown writes
 * the current size back under the same key and disposes the data that InitGrid created.
 */
namespace Torderel.Security.IdentityManagement.Presentation
{
    using Torderel.Arbeitsplatz.Presentation.Common;
    using Torderel.Framework.ObjectBuilder;
    using Torderel.Framework.PresentationModel;
    using Torderel.Framework.PresentationModel.Help;
    using Torderel.Framework.PresentationModel.SmartParts;
    using Torderel.Framework.ServiceModel;
    using Torderel.Framework.SettingsModel;
    using Torderel.Framework.WorkItemModel;
    using Torderel.Framework.Windows.Controls;
    using Torderel.Framework.Windows.Forms;
    using Torderel.Security.Iam.ClientInterfaces;
    using Torderel.Security.IdentityManagement.DataContracts;
    using System.Globalization;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    [SmartPart("Torderel.Security.IdentityManagement.Presentation.ShowGroupsReadonlyModalView")]
    public class ReadonlyGroupsModalView : SmartPartBase, ISmartPartInfoProvider
    {
        #region Member

        /// <summary>
        /// Created in InitGrid and placed into the layout there; it stays null when there are no
        /// visible attributes.
        /// </summary>
        IListBrowserSmartPart listBrowser;
        /// <summary>
        /// Both data fields stay null when InitGrid returns early, which is why OnTearingDown
        /// checks them before disposing.
        /// </summary>
        DataSet dataSet;
        DataTable masterTab;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadonlyGroupsModalView"/> class.
        /// </summary>
        [InjectionConstructor]
        public ReadonlyGroupsModalView()
        {
            InitializeComponent();
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets the SettingsManager.
        /// </summary>
        /// <value>The SettingsManager.</value>
        [ServiceDependency(Required = false)]
        public ISettingsManager SettingsManager { get; set; }

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>The controller.</value>
        [Dependency(NotPresentBehavior = Torderel.Framework.ObjectBuilder.NotPresentBehavior.CreateNew)]
        public ReadonlyGroupsController Controller { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Raises the Load event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Returns null when nothing has been saved for this key or no settings manager is
            // registered, so the designer's default window size stays in effect.
            WindowSettings settings = this.SettingsManager?.ReadSettings<WindowSettings>(this.SettingsManager.ActiveSettingsContextKey, this.Key, false, Torderel.Framework.SettingsModel.NotPresentBehavior.Ignore);
            if (settings != null)
            {
                // The size goes onto the window info rather than the control, and the host learns
                // of it only through the refresh event fired after the grid is built.
                this.windowSmartPartInfo1.Size = settings.Size;
            }

            this.InitGrid();
            // Lets subscribers re-read the window info through GetSmartPartInfo, so they pick up
            // the restored size.
            this.FireRefreshSmartPartInfo();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Inits data for the grid.
        /// </summary>
        private void InitGrid()
        {
            IList<Torderel.Security.IdentityManagement.DataContracts.IdentityAttributeInfo> visibleAttributes = this.Controller.VisibleAttributes;
            // With no visible attributes there are no columns, so no grid is added at all and the
            // dialog shows only its buttons.
            if (visibleAttributes == null || visibleAttributes.Count < 1)
            {
                return;
            }

            this.dataSet = new DataSet();
            try
            {
                this.dataSet.Locale = CultureInfo.CurrentUICulture;
                this.masterTab = new DataTable();
                this.masterTab.Locale = CultureInfo.CurrentUICulture;
                this.masterTab.TableName = "master";

                // create columns
                foreach (Torderel.Security.IdentityManagement.DataContracts.IdentityAttributeInfo attrib in visibleAttributes)
                {
                    string name = attrib.Name;
                    string alias = attrib.Alias;
                    // The attribute name becomes the column key and the alias only its displayed
                    // caption; a second attribute with the same name makes Columns.Add throw,
                    // which lands in the catch below.
                    this.masterTab.Columns.Add(name);
                    this.masterTab.Columns[name].Caption = alias;
                }

                this.dataSet.Tables.Add(this.masterTab);

                // load data
                IList<Torderel.Security.IdentityManagement.DataContracts.BaseIdentity> groups = this.Controller.Groups;
                if (groups != null)
                {
                    foreach (Torderel.Security.IdentityManagement.DataContracts.BaseIdentity group in groups)
                    {
                        // Values follow the same order as the columns, so Rows.Add can match them
                        // by position. For example, with attributes Name and Description and a
                        // group holding only Name, the row becomes ["Admins", ""], because a null
                        // attribute lookup yields an empty string.
                        var attributes = visibleAttributes
                            .Where(attrib => attrib != null)
                            .Select(attrib => new { attrib = attrib, att = group.IdentityAttributes[attrib.Name, false] })
                            .Select(a => a.att != null ? a.att.Value : string.Empty);

                        // ToArray runs the query at once for this group, producing exactly one
                        // value per visible attribute.
                        this.masterTab.Rows.Add(attributes.ToArray());
                    }
                }

                // add smartpart for grid
                ISmartPartManager smartPartManager = ((WorkItem)this.Controller.WorkItem).Services.Get<ISmartPartManager>();
                // The list browser is created inside the controller's work item, found through
                // that work item's ISmartPartManager service.
                this.listBrowser = smartPartManager.AddNewSmartPart<IListBrowserSmartPart>(null, this.Controller.WorkItem);

                this.listBrowser.DataSource = this.dataSet;

                Control cListBrowser = this.listBrowser as Control;
                if (cListBrowser != null)
                {
                    // Cell (0,0) sits in the 100 percent row, so the grid takes all space above
                    // the spacer row and the button row.
                    this.tableLayoutPanel1.Controls.Add(cListBrowser, 0, 0);
                    this.tableLayoutPanel1.SetColumnSpan(cListBrowser, 5);
                    cListBrowser.Margin = new Padding(0);
                    cListBrowser.Dock = DockStyle.Fill;
                    cListBrowser.TabIndex = 0;
                    cListBrowser.BringToFront();
                }

                // The grid is switched to read-only here; without this the grid would allow edits
                // to the shown values.
                var grid = (this.listBrowser.PlatformGrid as Torderel.Framework.Windows.Controls.ExtendedGrid);
                if (grid != null)
                {
                    grid.Margin = new Padding(0);
                    grid.ReadOnly = true;
                    grid.AllowGroupBy = true;
                }

                this.listBrowser.AllowGroupBy = true;
                this.listBrowser.AllowComplexSearch = false;
                this.listBrowser.IsSearchVisible = false;
                this.listBrowser.SelectionMode = Torderel.Framework.PresentationModel.SmartParts.SelectionMode.Grid;
                // Gives keyboard focus to the grid alone, because the search field is hidden.
                this.listBrowser.ChangeFocusControl(ListBrowserFocusableControls.ExtendedGrid, ControlFocusStatus.Alone);
            }
            catch
            {
                // Releases the partially built table and DataSet, then rethrows the original
                // exception so the caller still sees the failure.
                this.masterTab.Dispose();
                this.dataSet.Dispose();
                throw;
            }
        }

        #endregion

        #region ISmartPartInfoProvider Members

        /// <summary>
        /// Smart part info for the smart part identified by its type.
        /// </summary>
        /// <param name="smartPartInfoType">Type of the smart part info.</param>
        /// <returns>null if no smart part info exists</returns>
        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            // Delegates to the designer-built provider, whose only item is windowSmartPartInfo1,
            // so asking for any other info type gets nothing from it.
            return this.infoProvider.GetSmartPartInfo(smartPartInfoType);
        }

        /// <summary>
        /// Occurs when [refresh smart part info].
        /// </summary>
        public event EventHandler RefreshSmartPartInfo;

        /// <summary>
        /// Fires the refresh smart part info.
        /// </summary>
        private void FireRefreshSmartPartInfo()
        {
            // Copying the handler first means an unsubscribe between the check and the call cannot
            // turn the delegate null mid-call.
            var ev = this.RefreshSmartPartInfo;
            if (ev != null)
            {
                ev(this, EventArgs.Empty);
            }
        }
        #endregion

        public override void OnTearingDown()
        {
            base.OnTearingDown();

            // Saves the view's current size under the same key that OnLoad reads, so the next
            // opening restores it; without a settings manager nothing is saved.
            WindowSettings settings = new WindowSettings { Size = this.Size };
            this.SettingsManager?.WriteSettings(settings, this.Key);
            // Null when InitGrid returned early for lack of visible attributes.
            if (this.masterTab != null)
            {
                this.masterTab.Dispose();
            }

            if (this.dataSet != null)
            {
                this.dataSet.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed designer components are released here; the DataSet and table are
            // released in OnTearingDown instead.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region UI-Generator
        private IContainer components;
        private WindowSmartPartInfo windowSmartPartInfo1;
        private HelpButton helpButton1;
        private TableLayoutPanel tableLayoutPanel1;
        private Button okBtn;
        private SmartPartInfoProvider infoProvider;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReadonlyGroupsModalView));
            this.windowSmartPartInfo1 = new Torderel.Framework.Windows.Forms.WindowSmartPartInfo();
            this.okBtn = new System.Windows.Forms.Button();
            this.helpButton1 = new Torderel.Framework.Windows.Controls.HelpButton();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.infoProvider = new Torderel.Framework.PresentationModel.SmartParts.SmartPartInfoProvider();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // windowSmartPartInfo1
            // 
            this.windowSmartPartInfo1.AcceptButton = this.okBtn;
            this.windowSmartPartInfo1.CancelButton = this.okBtn;
            this.windowSmartPartInfo1.Description = "";
            this.windowSmartPartInfo1.MaximizeBox = false;
            this.windowSmartPartInfo1.MinimizeBox = false;
            this.windowSmartPartInfo1.MinimumSize = new System.Drawing.Size(400, 300);
            this.windowSmartPartInfo1.Modal = true;
            this.windowSmartPartInfo1.ShowIcon = false;
            this.windowSmartPartInfo1.ShowInTaskbar = false;
            this.windowSmartPartInfo1.Size = new System.Drawing.Size(300, 200);
            this.windowSmartPartInfo1.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.windowSmartPartInfo1.Title = "Gruppen";
            //
            // infoProvider
            // 
            this.infoProvider.Items.Add(this.windowSmartPartInfo1);
            // 
            // okBtn
            // 
            this.okBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okBtn.AutoSize = true;
            this.okBtn.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okBtn.Location = new System.Drawing.Point(309, 442);
            this.okBtn.Margin = new System.Windows.Forms.Padding(0);
            this.okBtn.MinimumSize = new System.Drawing.Size(80, 23);
            this.okBtn.Name = "okBtn";
            this.okBtn.Padding = new System.Windows.Forms.Padding(10, 1, 10, 1);
            this.okBtn.Size = new System.Drawing.Size(80, 25);
            this.okBtn.TabIndex = 2;
            this.okBtn.Text = "&Ok";
            this.okBtn.UseVisualStyleBackColor = true;
            // 
            // helpButton1
            // 
            this.helpButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.helpButton1.HelpManager = null;
            this.helpButton1.Image = ((System.Drawing.Image)(resources.GetObject("helpButton1.Image")));
            this.helpButton1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.helpButton1.Location = new System.Drawing.Point(0, 444);
            this.helpButton1.Margin = new System.Windows.Forms.Padding(0);
            this.helpButton1.Name = "helpButton1";
            this.helpButton1.Size = new System.Drawing.Size(24, 23);
            this.helpButton1.TabIndex = 4;
            this.helpButton1.WorkItem = null;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.helpButton1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.okBtn, 3, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(22, 14);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(389, 467);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // ReadonlyGroupsModalView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Name = "ReadonlyGroupsModalView";
            this.Padding = new System.Windows.Forms.Padding(22, 14, 22, 22);
            this.Size = new System.Drawing.Size(433, 503);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
