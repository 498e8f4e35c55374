/*
 * Stand-in for the host framework's grid: a read-only DataGridView bound to a list, with rows and
 * columns by key, layout settings and printing of the rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.CommandBars;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Windows.Controls
{
    /// <summary>
    /// A read-only DataGridView with full-row single selection whose events come from its WinForms
    /// overrides. InitializeLayout fires once per newly set data source: OnDataSourceChanged sets
    /// layoutPending, and whichever of it or OnDataBindingComplete first sees columns raises the
    /// event, clears the flag and, under ExtendLastColumn, makes the last visible column fill.
    /// Enter and double click raise the selected-row events only while a row is selected, else
    /// Enter gets the base handling. Print pages the visible rows into a preview dialog, with the
    /// shared counter next reset at BeginPrint so each pass starts at the first row; most other
    /// properties are only stored.
    /// </summary>
    public class ExtendedGrid : DataGridView
    {
        private bool layoutPending;

        public ExtendedGrid()
        {
            this.ReadOnly = true;
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.MultiSelect = false;
            this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.BackgroundColor = SystemColors.Window;
        }

        /// <summary>
        /// Raised once the columns of a newly bound data source exist.
        /// </summary>
        public event EventHandler InitializeLayout;

        public new event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<DoubleClickEventArgs> DoubleClickSelectedRow;

        public event EventHandler<KeyCodeEnterEventArgs> KeyCodeEnterSelectedRow;

        /// <summary>
        /// Names the grid's layout in the settings store.
        /// </summary>
        public string Key { get; set; }

        public WorkItem OwnerWorkItem { get; set; }

        public ICommandBarHost CommandBarHost { get; set; }

        public CommandBarHostOption CommandBarHostOption { get; set; }

        public string BodyContextMenuKey { get; set; }

        public string HeaderContextMenuKey { get; set; }

        public string GroupByRowContextMenuKey { get; set; }

        public object DefaultSettings { get; set; }

        public string DefaultSettingsContextKey { get; set; }

        public DefaultSettingsLoadingOption DefaultSettingsLoadingOptions { get; set; }

        /// <summary>
        /// Shown in the empty grid while ShowNoDataPrompt is set.
        /// </summary>
        public string NoDataPrompt { get; set; }

        public bool ShowNoDataPrompt { get; set; } = true;

        /// <summary>
        /// ExtendLastColumn: the last column fills the grid's width.
        /// </summary>
        public AutoFitStyle AutoFitStyle { get; set; }

        public bool AllowGroupBy { get; set; }

        public string InputDataPrompt { get; set; }

        /// <summary>
        /// The printed document's name.
        /// </summary>
        public string NameOfResult { get; set; }

        /// <summary>
        /// Printed at the top right of every page.
        /// </summary>
        public string NameOfProgram { get; set; }

        public bool PrintOrientationLandscape { get; set; }

        public bool PrintHeader { get; set; }

        public bool PrintFooter { get; set; }

        public bool PrintTorderelIcon { get; set; }

        public object ActiveCell { get; set; }

        public AlphaNumericComparisonMode AlphaNumericComparisonMode { get; set; }

        public CalcFrequency CalcFrequency { get; set; }

        public bool DeferredCalculationsEnabled { get; set; }

        public bool UseCalcManager { get; set; }

        public object GotoSearchStrategy { get; set; }

        public ISimpleSearchProvider SimpleSearchProvider { get; set; }

        public bool GridSettingsChanged { get; set; }

        public bool ResetColumnCaption { get; set; }

        public object SelectedValue { get; set; }

        public string ValueMember { get; set; }

        public bool SingleBand { get; set; }

        public object UniversalLayoutGridSettings { get; set; }

        public object UniversalLayoutGridSettingsContext { get; set; }

        public bool UseDefaultColors { get; set; }

        public GridRow ActiveRow
        {
            get { return this.CurrentRow == null ? null : new GridRow(this.CurrentRow); }
            set { value?.Activate(); }
        }

        public Selection Selection => new Selection(this.SelectedRows.Cast<DataGridViewRow>().OrderBy(row => row.Index).Select(row => new GridRow(row)).ToList());

        public IEnumerable<GridRow> GetRows()
        {
            return this.Rows.Cast<DataGridViewRow>().Select(row => new GridRow(row)).ToList();
        }

        public IList<GridRow> GetVisibleRows(int band)
        {
            return this.Rows.Cast<DataGridViewRow>().Where(row => row.Visible).Select(row => new GridRow(row)).ToList();
        }

        public GridRow GetRowAtVisibleIndex(int index)
        {
            return this.GetVisibleRows(0)[index];
        }

        /// <summary>
        /// The column of a data source property, or null.
        /// </summary>
        public GridColumn GetColumn(int band, string key)
        {
            var column = this.Columns[key];
            return column == null ? null : new GridColumn(column);
        }

        public IList<GridColumn> GetColumns(int band)
        {
            return this.Columns.Cast<DataGridViewColumn>().Select(column => new GridColumn(column)).ToList();
        }

        /// <summary>
        /// Sorts the rows again by the sorted column, if any.
        /// </summary>
        public void RefreshSort(int band)
        {
            if (this.SortedColumn != null)
            {
                this.Sort(this.SortedColumn, this.SortOrder == SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);
            }
        }

        public void RefreshNoDataPrompt()
        {
            this.Invalidate();
        }

        /// <summary>
        /// The column order, widths and visibility of the grid as a <see cref="GridSettings"/>.
        /// </summary>
        public object SaveSettings(ExtendedGrid grid)
        {
            var settings = new GridSettings();
            settings.Columns.AddRange(grid.Columns.Cast<DataGridViewColumn>().Select(column => new GridColumnSettings { Key = column.Name, DisplayIndex = column.DisplayIndex, Width = column.Width, Visible = column.Visible }));
            return settings;
        }

        public void LoadSettings(ExtendedGrid grid, GridSettings settings)
        {
            foreach (var stored in settings.Columns.OrderBy(column => column.DisplayIndex))
            {
                var column = grid.Columns[stored.Key];
                if (column != null)
                {
                    column.DisplayIndex = Math.Min(stored.DisplayIndex, grid.Columns.Count - 1);
                    column.Width = stored.Width;
                    column.Visible = stored.Visible;
                }
            }
        }

        /// <summary>
        /// Prints the visible rows as lines of text under the column captions, with the header and
        /// footer on every page.
        /// </summary>
        public void Print(PrintPageHeaderFooter header, PrintPageHeaderFooter footer, GridPrintMode printMode)
        {
            var columns = this.Columns.Cast<DataGridViewColumn>().Where(column => column.Visible).OrderBy(column => column.DisplayIndex).ToList();
            var rows = this.Rows.Cast<DataGridViewRow>().Where(row => row.Visible).ToList();
            var next = 0;
            void PrintLine(PrintPageEventArgs e, float y, Func<DataGridViewColumn, object> text)
            {
                float x = e.MarginBounds.Left;
                foreach (var column in columns)
                {
                    var width = column.Width * e.MarginBounds.Width / (float)columns.Sum(c => c.Width);
                    e.Graphics.DrawString(Convert.ToString(text(column)), this.Font, Brushes.Black, new RectangleF(x, y, width, this.Font.GetHeight(e.Graphics)));
                    x += width;
                }
            }
            void PrintPage(object sender, PrintPageEventArgs e)
            {
                var lineHeight = this.Font.GetHeight(e.Graphics);
                e.Graphics.DrawString(header.Text, this.Font, Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Top);
                e.Graphics.DrawString(this.NameOfProgram, this.Font, Brushes.Black, e.MarginBounds.Right, e.MarginBounds.Top, new StringFormat { Alignment = StringAlignment.Far });
                e.Graphics.DrawString(footer.Text, this.Font, Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Bottom - lineHeight);
                var y = e.MarginBounds.Top + 2 * lineHeight;
                PrintLine(e, y, column => column.HeaderText);
                for (y += lineHeight; next < rows.Count && y + 2 * lineHeight <= e.MarginBounds.Bottom; y += lineHeight, next++)
                {
                    PrintLine(e, y, column => rows[next].Cells[column.Index].FormattedValue);
                }
                e.HasMorePages = next < rows.Count;
            }
            using (var document = new PrintDocument { DocumentName = this.NameOfResult })
            {
                document.DefaultPageSettings.Landscape = this.PrintOrientationLandscape;
                document.BeginPrint += (sender, e) => next = 0;
                document.PrintPage += PrintPage;
                using (var dialog = new PrintPreviewDialog { Document = document })
                {
                    dialog.ShowDialog(this);
                }
            }
        }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            base.OnDataSourceChanged(e);
            this.layoutPending = true;
            this.RaiseInitializeLayout();
        }

        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);
            this.RaiseInitializeLayout();
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            this.SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(this.Selection));
        }

        /// <summary>
        /// A right click shows the context menu of the grid's command bar host.
        /// </summary>
        protected override void OnCellMouseUp(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseUp(e);
            if (e.Button == MouseButtons.Right)
            {
                (this.CommandBarHost as CommandBarHost)?.CreateContextMenu().Show(this, this.PointToClient(Cursor.Position));
            }
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            if (e.RowIndex >= 0 && this.SelectedRows.Count > 0)
            {
                this.DoubleClickSelectedRow?.Invoke(this, new DoubleClickEventArgs());
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return (keyData == Keys.Enter && this.RaiseKeyCodeEnterSelectedRow()) || base.ProcessDialogKey(keyData);
        }

        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            return (e.KeyData == Keys.Enter && this.RaiseKeyCodeEnterSelectedRow()) || base.ProcessDataGridViewKey(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.Rows.Count == 0 && this.ShowNoDataPrompt && !string.IsNullOrEmpty(this.NoDataPrompt))
            {
                TextRenderer.DrawText(e.Graphics, this.NoDataPrompt, this.Font, this.ClientRectangle, SystemColors.GrayText);
            }
        }

        private void RaiseInitializeLayout()
        {
            if (this.layoutPending && this.Columns.Count > 0)
            {
                this.layoutPending = false;
                this.InitializeLayout?.Invoke(this, EventArgs.Empty);
                var last = this.Columns.Cast<DataGridViewColumn>().Where(column => column.Visible).OrderBy(column => column.DisplayIndex).LastOrDefault();
                if (this.AutoFitStyle == AutoFitStyle.ExtendLastColumn && last != null)
                {
                    last.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                }
            }
        }

        private bool RaiseKeyCodeEnterSelectedRow()
        {
            if (this.SelectedRows.Count == 0)
            {
                return false;
            }
            this.KeyCodeEnterSelectedRow?.Invoke(this, new KeyCodeEnterEventArgs());
            return true;
        }
    }
}
