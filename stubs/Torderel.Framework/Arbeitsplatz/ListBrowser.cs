/*
 * Stand-in for the workplace's list browser smart part: a grid under a search box, which shows the
 * items of a list whose search columns contain its text, and an "add" link; a double-click or Enter on a row
 * raises a result where the mappings say so.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Torderel.Framework.EventModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Windows.Controls;

namespace Torderel.Arbeitsplatz.Presentation.Common
{
    public interface IListBrowserSmartPart : ISmartPart
    {
        event EventHandler AddNew;

        event EventHandler<DataEventArgs<ListBrowserResult>> NewListBrowserResult;

        string AddNewLinkCaption { get; set; }

        IGridSearchSmartPart GridSearchSmartPart { get; }

        object PlatformGrid { get; }

        /// <summary>
        /// A list, or a DataSet whose first table is shown.
        /// </summary>
        object DataSource { get; set; }

        string FormattedSearchPrompt { get; set; }

        bool AllowComplexSearch { get; set; }

        bool AllowGroupBy { get; set; }

        bool IsSearchVisible { get; set; }

        Torderel.Framework.PresentationModel.SmartParts.SelectionMode SelectionMode { get; set; }

        GridDialogEventActionMappings GridDialogEventActionMappings { get; }

        void SetSearchColumnKeys(string[] columnKeys);

        void ChangeFocusControl(ListBrowserFocusableControls control, ControlFocusStatus status);
    }

    public interface IGridSearchSmartPart
    {
        event EventHandler<DataEventArgs<string>> SimpleSearchTextChanged;
    }

    /// <summary>
    /// The rows chosen in a list browser.
    /// </summary>
    public class ListBrowserResult
    {
        public ListBrowserResult(Selection selection)
        {
            this.Selection = selection;
        }

        public Selection Selection { get; }
    }

    public enum DialogEventActions
    {
        None,
        TriggerEvent
    }

    /// <summary>
    /// Which of the grid's events raise a list browser result.
    /// </summary>
    public class GridDialogEventActionMappings
    {
        public DialogEventActions CellDoubleClickAction { get; set; }

        public DialogEventActions RowDoubleClickAction { get; set; }

        public DialogEventActions CellKeyCodeEnterAction { get; set; }

        public DialogEventActions RowKeyCodeEnterAction { get; set; }
    }

    public enum ListBrowserFocusableControls
    {
        ExtendedGrid,
        Search
    }

    public enum ControlFocusStatus
    {
        Alone
    }
}

namespace Torderel.Arbeitsplatz.Presentation.Common.Smartparts
{
    [SmartPart("Torderel.Arbeitsplatz.Presentation.Common.Smartparts.ListBrowserSmartPart")]
    public class ListBrowserSmartPart : SmartPartBase, IListBrowserSmartPart, IGridSearchSmartPart
    {
        private readonly ExtendedGrid grid = new ExtendedGrid { Dock = DockStyle.Fill };
        private readonly TextBox search = new TextBox { Dock = DockStyle.Fill };
        private readonly Label prompt = new Label { AutoSize = true, Dock = DockStyle.Left };
        private readonly LinkLabel addNew = new LinkLabel { AutoSize = true, Dock = DockStyle.Right, Visible = false };
        private string[] searchColumnKeys = new string[0];
        private object dataSource;

        public ListBrowserSmartPart()
        {
            var bar = new Panel { Dock = DockStyle.Top, Height = this.search.Height };
            bar.Controls.AddRange(new Control[] { this.search, this.prompt, this.addNew });
            this.Controls.AddRange(new Control[] { this.grid, bar });
            this.addNew.LinkClicked += (sender, e) => this.AddNew?.Invoke(this, EventArgs.Empty);
            this.search.TextChanged += (sender, e) => this.Search();
            this.grid.DoubleClickSelectedRow += (sender, e) => this.RaiseResult(this.GridDialogEventActionMappings.RowDoubleClickAction, this.GridDialogEventActionMappings.CellDoubleClickAction);
            this.grid.KeyCodeEnterSelectedRow += (sender, e) => this.RaiseResult(this.GridDialogEventActionMappings.RowKeyCodeEnterAction, this.GridDialogEventActionMappings.CellKeyCodeEnterAction);
            // A table's columns are headed by their captions.
            this.grid.ColumnAdded += (sender, e) => e.Column.HeaderText = (this.DataSource as DataSet)?.Tables[0].Columns[e.Column.DataPropertyName]?.Caption ?? e.Column.HeaderText;
        }

        public event EventHandler AddNew;

        public event EventHandler<DataEventArgs<ListBrowserResult>> NewListBrowserResult;

        public event EventHandler<DataEventArgs<string>> SimpleSearchTextChanged;

        public string AddNewLinkCaption
        {
            get { return this.addNew.Text; }
            set { this.addNew.Text = value; this.addNew.Visible = true; }
        }

        public IGridSearchSmartPart GridSearchSmartPart => this;

        public object PlatformGrid => this.grid;

        public object DataSource
        {
            get
            {
                return this.dataSource;
            }
            set
            {
                this.dataSource = value;
                this.grid.DataSource = (value as DataSet)?.Tables[0].DefaultView ?? value;
            }
        }

        public string FormattedSearchPrompt
        {
            get { return this.prompt.Text; }
            set { this.prompt.Text = value; }
        }

        public bool AllowComplexSearch { get; set; }

        public bool AllowGroupBy
        {
            get { return this.grid.AllowGroupBy; }
            set { this.grid.AllowGroupBy = value; }
        }

        public bool IsSearchVisible
        {
            get { return this.search.Parent.Visible; }
            set { this.search.Parent.Visible = value; }
        }

        public Torderel.Framework.PresentationModel.SmartParts.SelectionMode SelectionMode { get; set; }

        public GridDialogEventActionMappings GridDialogEventActionMappings { get; } = new GridDialogEventActionMappings();

        public void SetSearchColumnKeys(string[] columnKeys)
        {
            this.searchColumnKeys = columnKeys;
        }

        public void ChangeFocusControl(ListBrowserFocusableControls control, ControlFocusStatus status)
        {
            (control == ListBrowserFocusableControls.ExtendedGrid ? (Control)this.grid : this.search).Select();
        }

        /// <summary>
        /// Shows the list, or while a text is searched for, a copy of it with the matching items (of a
        /// table, its rows are filtered).
        /// </summary>
        private void Search()
        {
            var text = this.search.Text;
            var view = this.grid.DataSource as DataView;
            if (view != null)
            {
                var pattern = Regex.Replace(text, @"[\[\]*%]", "[$0]").Replace("'", "''");
                view.RowFilter = text.Length == 0 ? string.Empty : string.Join(" OR ", this.searchColumnKeys.Select(key => "CONVERT([" + key + "], 'System.String') LIKE '%" + pattern + "%'"));
                this.SimpleSearchTextChanged?.Invoke(this, new DataEventArgs<string>(text));
                return;
            }
            var list = (IList)this.dataSource;
            var found = (IList)Activator.CreateInstance(typeof(BindingList<>).MakeGenericType(ListBindingHelper.GetListItemType(list)));
            foreach (var item in list.Cast<object>().Where(item => this.searchColumnKeys.Any(key => Convert.ToString(TypeDescriptor.GetProperties(item)[key].GetValue(item)).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)))
            {
                found.Add(item);
            }
            this.grid.DataSource = text.Length == 0 ? list : found;
            this.SimpleSearchTextChanged?.Invoke(this, new DataEventArgs<string>(text));
        }

        private void RaiseResult(params DialogEventActions[] actions)
        {
            if (actions.Contains(DialogEventActions.TriggerEvent))
            {
                this.NewListBrowserResult?.Invoke(this, new DataEventArgs<ListBrowserResult>(new ListBrowserResult(this.grid.Selection)));
            }
        }
    }
}
