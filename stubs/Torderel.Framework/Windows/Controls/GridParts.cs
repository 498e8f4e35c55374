/*
 * Stand-in for the host framework's grid parts: rows, columns, selection, event arguments, print
 * header and footer, layout settings, the simple search provider and the values the designer sets
 * on the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Torderel.Framework.Windows.Controls
{
    public enum Alignment
    {
        NotSet,
        Center,
        Left,
        Right
    }

    public enum Activation
    {
        AllowEdit,
        Disabled
    }

    public enum AutoFitStyle
    {
        None,
        ExtendLastColumn
    }

    public enum AlphaNumericComparisonMode
    {
        Default
    }

    public enum CalcFrequency
    {
        Asynchronous
    }

    public enum DefaultSettingsLoadingOption
    {
        Preferred,
        Manual
    }

    public enum GridColumnStyle
    {
        Default,
        CheckBox
    }

    public enum GridPrintMode
    {
        PrintedDocument,
        Grid
    }

    public enum RefreshRow
    {
        ReloadData
    }

    /// <summary>
    /// A row of the grid; its cells are found by column key.
    /// </summary>
    public class GridRow
    {
        private readonly DataGridViewRow row;

        internal GridRow(DataGridViewRow row)
        {
            this.row = row;
        }

        public DataGridViewCellCollection GridCellsEx => this.row.Cells;

        public bool Selected
        {
            get { return this.row.Selected; }
            set { this.row.Selected = value; }
        }

        public bool IsDataRow => !this.row.IsNewRow && this.row.DataBoundItem != null;

        /// <summary>
        /// Makes the row the grid's current row.
        /// </summary>
        public void Activate()
        {
            this.row.DataGridView.CurrentCell = this.row.Cells.Cast<DataGridViewCell>().FirstOrDefault(cell => cell.Visible);
        }

        /// <summary>
        /// Shows the row's data again after its object changed.
        /// </summary>
        public void Refresh(RefreshRow refresh, bool fireInitializeRow)
        {
            this.row.DataGridView.InvalidateRow(this.row.Index);
        }
    }

    public class GridColumn
    {
        private readonly DataGridViewColumn column;

        internal GridColumn(DataGridViewColumn column)
        {
            this.column = column;
        }

        public string Key => this.column.Name;

        public string Caption
        {
            get { return this.column.HeaderText; }
            set { this.column.HeaderText = value; }
        }

        public string Format
        {
            get { return this.column.DefaultCellStyle.Format; }
            set { this.column.DefaultCellStyle.Format = value; }
        }

        public int DisplayIndex
        {
            get { return this.column.DisplayIndex; }
            set { this.column.DisplayIndex = value; }
        }

        public bool Visible
        {
            get { return this.column.Visible; }
            set { this.column.Visible = value; }
        }

        public int Width
        {
            get { return this.column.Width; }
            set { this.column.Width = value; }
        }

        /// <summary>
        /// Where the cells' values stand; NotSet leaves the grid's default.
        /// </summary>
        public Alignment DataAlignment
        {
            get { return (Alignment)Array.IndexOf(Alignments, this.column.DefaultCellStyle.Alignment); }
            set { this.column.DefaultCellStyle.Alignment = Alignments[(int)value]; }
        }

        /// <summary>
        /// Disabled cells are read-only.
        /// </summary>
        public Activation CellActivation
        {
            get { return this.column.ReadOnly ? Activation.Disabled : Activation.AllowEdit; }
            set { this.column.ReadOnly = value == Activation.Disabled; }
        }

        /// <summary>
        /// A fixed column stays in place while the grid scrolls sideways.
        /// </summary>
        public bool Fixed
        {
            get { return this.column.Frozen; }
            set { this.column.Frozen = value; }
        }

        public IComparer SortComparer
        {
            get { return this.Options.SortComparer; }
            set { this.Options.SortComparer = value; }
        }

        public IComparer GroupByComparer
        {
            get { return this.Options.GroupByComparer; }
            set { this.Options.GroupByComparer = value; }
        }

        public bool ExcludeFromSettingsDialog
        {
            get { return this.Options.ExcludeFromSettingsDialog; }
            set { this.Options.ExcludeFromSettingsDialog = value; }
        }

        public GridColumnStyle ColumnStyle
        {
            get { return this.Options.ColumnStyle; }
            set { this.Options.ColumnStyle = value; }
        }

        private ColumnOptions Options => (ColumnOptions)(this.column.Tag ?? (this.column.Tag = new ColumnOptions()));

        /// <summary>
        /// The values the column's cells choose from, each with its text.
        /// </summary>
        public void SetValueList(ValueListItem[] items)
        {
            this.Options.ValueList = items;
        }

        private static readonly DataGridViewContentAlignment[] Alignments = { DataGridViewContentAlignment.NotSet, DataGridViewContentAlignment.MiddleCenter, DataGridViewContentAlignment.MiddleLeft, DataGridViewContentAlignment.MiddleRight };
    }

    /// <summary>
    /// Options of a column that the stand-in keeps without acting on them: it neither sorts nor
    /// groups its bound lists, has no settings dialog and shows bool values as check boxes anyway.
    /// </summary>
    internal class ColumnOptions
    {
        internal IComparer SortComparer { get; set; }

        internal IComparer GroupByComparer { get; set; }

        internal bool ExcludeFromSettingsDialog { get; set; }

        internal GridColumnStyle ColumnStyle { get; set; }

        internal ValueListItem[] ValueList { get; set; }
    }

    public class ValueListItem
    {
        public ValueListItem(object value, string text)
        {
            this.Value = value;
            this.Text = text;
        }

        public object Value { get; }

        public string Text { get; }
    }

    public class Selection
    {
        internal Selection(IList<GridRow> rows)
        {
            this.Rows = rows;
        }

        public IList<GridRow> Rows { get; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(Selection selection)
        {
            this.Selection = selection;
        }

        public Selection Selection { get; }
    }

    public class DoubleClickEventArgs : EventArgs
    {
    }

    public class KeyCodeEnterEventArgs : EventArgs
    {
    }

    public class PrintPageHeaderFooter
    {
        public PrintPageHeaderFooter(string text)
        {
            this.Text = text;
        }

        public string Text { get; }
    }

    /// <summary>
    /// A grid's column order, widths and visibility, stored by the settings manager.
    /// </summary>
    public class GridSettings
    {
        public List<GridColumnSettings> Columns { get; set; } = new List<GridColumnSettings>();
    }

    public class GridColumnSettings
    {
        public string Key { get; set; }

        public int DisplayIndex { get; set; }

        public int Width { get; set; }

        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// Searches and filters a grid's rows by the text of the search box.
    /// </summary>
    public interface ISimpleSearchProvider
    {
        void SimpleSearch(string filterText, string[] columnKeys);

        void SimpleSearch(string filterText, ColumnInfo[] searchColumns, bool hideChildRows);

        void ResetFilter();
    }

    public class ColumnInfo
    {
    }
}
