namespace Torderel.Security.Dcpm.Presentation
{
	partial class PasswordListView
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.grdPasswordList = new Torderel.Framework.Windows.Controls.ExtendedGrid();
			this.windowSmartPartInfo1 = new Torderel.Framework.Windows.Forms.WindowSmartPartInfo();
			this.infoProvider = new Torderel.Framework.PresentationModel.SmartParts.SmartPartInfoProvider();
			this.SuspendLayout();
			// 
			// grdPasswordList
			// 
			this.grdPasswordList.ActiveCell = null;
			this.grdPasswordList.ActiveRow = null;
			this.grdPasswordList.AlphaNumericComparisonMode = Torderel.Framework.Windows.Controls.AlphaNumericComparisonMode.Default;
			this.grdPasswordList.BodyContextMenuKey = null;
			this.grdPasswordList.CalcFrequency = Torderel.Framework.Windows.Controls.CalcFrequency.Asynchronous;
			this.grdPasswordList.CommandBarHost = null;
			this.grdPasswordList.DefaultSettings = null;
			this.grdPasswordList.DefaultSettingsContextKey = null;
			this.grdPasswordList.DeferredCalculationsEnabled = false;
			this.grdPasswordList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grdPasswordList.GotoSearchStrategy = null;
			this.grdPasswordList.GridSettingsChanged = false;
			this.grdPasswordList.GroupByRowContextMenuKey = null;
			this.grdPasswordList.HeaderContextMenuKey = null;
			this.grdPasswordList.InputDataPrompt = "Bitte geben Sie ein Filterkriterium ein.";
			this.grdPasswordList.Key = null;
			this.grdPasswordList.Location = new System.Drawing.Point(0, 0);
			this.grdPasswordList.Name = "grdPasswordList";
			this.grdPasswordList.NoDataPrompt = "Keine Daten vorhanden";
			this.grdPasswordList.OwnerWorkItem = null;
			this.grdPasswordList.PrintTorderelIcon = false;
			this.grdPasswordList.PrintFooter = false;
			this.grdPasswordList.PrintHeader = false;
			this.grdPasswordList.PrintOrientationLandscape = false;
			this.grdPasswordList.ResetColumnCaption = true;
			this.grdPasswordList.SelectedValue = null;
			this.grdPasswordList.SimpleSearchProvider = null;
			this.grdPasswordList.SingleBand = true;
			this.grdPasswordList.Size = new System.Drawing.Size(367, 186);
			this.grdPasswordList.TabIndex = 0;
			this.grdPasswordList.UniversalLayoutGridSettings = null;
			this.grdPasswordList.UniversalLayoutGridSettingsContext = null;
			this.grdPasswordList.UseCalcManager = false;
			this.grdPasswordList.UseDefaultColors = true;
			this.grdPasswordList.ValueMember = null;
			this.grdPasswordList.DoubleClickSelectedRow += new System.EventHandler<Torderel.Framework.Windows.Controls.DoubleClickEventArgs>(this.GrdPasswordListDoubleClickSelectedRow);
			this.grdPasswordList.KeyCodeEnterSelectedRow += new System.EventHandler<Torderel.Framework.Windows.Controls.KeyCodeEnterEventArgs>(this.GrdPasswordListKeyCodeEnterSelectedRow);
			// 
			// windowSmartPartInfo1
			// 
			this.windowSmartPartInfo1.AcceptButton = null;
			this.windowSmartPartInfo1.CancelButton = null;
			this.windowSmartPartInfo1.Description = "";
			this.windowSmartPartInfo1.ShowInTaskbar = false;
			// 
			// infoProvider
			// 
			this.infoProvider.Items.Add(this.windowSmartPartInfo1);
			// 
			// PasswordListView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grdPasswordList);
			this.Name = "PasswordListView";
			this.Size = new System.Drawing.Size(367, 186);
			this.ResumeLayout(false);
		}

		#endregion

		private Torderel.Framework.Windows.Controls.ExtendedGrid grdPasswordList;
		private Torderel.Framework.Windows.Forms.WindowSmartPartInfo windowSmartPartInfo1;
	}
}
