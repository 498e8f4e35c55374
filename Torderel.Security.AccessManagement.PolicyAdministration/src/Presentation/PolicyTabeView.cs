/*
 * A page of the rights administration: a list and, beside it, the rights of its selected row, taken
 * from the policy overview its work item binds. The selected row's key and the selected right are
 * kept in the work item's State; a current user subject set there is selected. The splitter
 * position is kept in the user's settings.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.SettingsModel;
using Torderel.Framework.StateModel;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    /// <summary>
    /// Subclasses pass the table, the key column, the State key of the selected row and column
    /// pairs, and the view binds itself anew whenever its work item's policy overview changes.
    /// </summary>
    public abstract class PolicyTabeView : SmartPartBase
    {
        private readonly SplitContainer splitContainer1 = new SplitContainer { Name = "splitContainer1", Dock = DockStyle.Fill };
        private readonly DataGridView list;
        private readonly DataGridView rights;
        private readonly string table;
        private readonly string keyColumn;
        private readonly string selectionKey;
        /// <summary>
        /// Stays false until OnLoad has restored the saved splitter distance, so that splitter
        /// moves during layout and the restore itself are not written back as settings.
        /// </summary>
        private bool settingsRead;

        /// <param name="columns">Property and header of each column of the list, then of the rights (none: no rights).</param>
        protected PolicyTabeView(string title, string table, string keyColumn, string selectionKey, int listColumns, params string[] columns)
        {
            this.Title = title;
            this.table = table;
            this.keyColumn = keyColumn;
            this.selectionKey = selectionKey;
            // Columns come in pairs of property and header, so the first 2 * listColumns strings
            // belong to the list and the rest to the rights; ResourceTabeView passes 2 and eight
            // strings, four for each grid.
            this.list = Grid("list", columns.Take(2 * listColumns).ToArray());
            this.rights = Grid("rights", columns.Skip(2 * listColumns).ToArray());
            this.splitContainer1.Panel1.Controls.Add(this.list);
            this.splitContainer1.Panel2.Controls.Add(this.rights);
            // With no rights columns, as on the online page, which passes only its three list
            // pairs, the right panel is hidden.
            this.splitContainer1.Panel2Collapsed = this.rights.Columns.Count == 0;
            this.Controls.Add(this.splitContainer1);
            this.list.SelectionChanged += (sender, e) => this.OnListSelectionChanged();
            this.rights.SelectionChanged += (sender, e) => this.OnRightsSelectionChanged();
            this.splitContainer1.SplitterMoved += (sender, e) => this.SaveSplitter();
        }

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        [ServiceDependency]
        public ISettingsManager SettingsManager { get; set; }

        [StateChanged("Torderel.Security.AccessManagement.PolicyOverview")]
        public void OnPolicyOverviewChanged(object sender, StateChangedEventArgs e)
        {
            // The selected key and rights row are read before rebinding, because new data sources
            // can raise selection changes that would overwrite them with the first row.
            var selected = this.WorkItem.State[this.selectionKey];
            var selectedRight = this.rights.CurrentRow?.Index;
            var overview = (DataSet)e.NewValue;
            // The rights are bound before the list so that the list's selection change finds the
            // new DataView to filter.
            this.rights.DataSource = new DataView(this.RightsOf(overview));
            this.list.DataSource = overview.Tables[this.table];
            this.Select(selected);
            // A rights row is restored only by its old index and only while it exists: row 5 with
            // three rows after the reload is skipped, and a null index compares false.
            if (selectedRight < this.rights.Rows.Count)
            {
                this.rights.CurrentCell = this.rights.Rows[selectedRight.Value].Cells[0];
            }
        }

        [StateChanged("Torderel.Security.AccessManagement.CurrentUserSubjectId")]
        public void OnCurrentUserSubjectIdChanged(object sender, StateChangedEventArgs e)
        {
            this.Select(e.NewValue);
        }

        /// <summary>
        /// Selects the row of the key, if the list has one.
        /// </summary>
        protected void Select(object key)
        {
            // Compares each bound row's key column with Equals; a null or unknown key finds no row
            // and leaves the current row as it is.
            var row = this.list.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => Equals(((DataRowView)r.DataBoundItem)[this.keyColumn], key));
            if (row != null && row != this.list.CurrentRow)
            {
                this.list.CurrentCell = row.Cells[0];
            }
            // Runs even when the row did not change, so that a newly bound rights view gets its
            // filter.
            this.OnListSelectionChanged();
        }

        /// <summary>
        /// The rights shown beside the list, filtered by the selected row's key.
        /// </summary>
        protected virtual DataTable RightsOf(DataSet overview)
        {
            // The whole Rights table; the filtering by key is done through the DataView's
            // RowFilter in OnListSelectionChanged.
            return overview.Tables["Rights"];
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Read for this view's Key in the active settings context; null when nothing has been
            // saved yet.
            var settings = this.SettingsManager.ReadSettings<SplittContainerSettings>(this.SettingsManager.ActiveSettingsContextKey, this.Key, true);
            if (settings != null)
            {
                this.splitContainer1.SplitterDistance = settings.DistanceSplitContainer1;
            }
            this.settingsRead = true;
        }

        private void OnListSelectionChanged()
        {
            // Null when no row is current or the row is not bound to a DataRowView.
            var key = (string)(this.list.CurrentRow?.DataBoundItem as DataRowView)?[this.keyColumn];
            var view = this.rights.DataSource as DataView;
            if (view != null)
            {
                // Single quotes are doubled to keep the filter a valid literal, e.g. O'Neil gives
                // SubjectId = 'O''Neil'. Without a key the filter is keyColumn = '', which shows
                // only rights with an empty key.
                view.RowFilter = this.keyColumn + " = '" + (key ?? string.Empty).Replace("'", "''") + "'";
            }
            // State is written only for a different key, so handlers such as the work item's
            // forwarding to its parent do not run for an unchanged selection; a null key never
            // clears the stored one.
            if (key != null && !Equals(this.WorkItem.State[this.selectionKey], key))
            {
                this.WorkItem.State[this.selectionKey] = key;
            }
        }

        private void OnRightsSelectionChanged()
        {
            var right = (this.rights.CurrentRow?.DataBoundItem as DataRowView)?.Row;
            // Null when no rights row is current; storing it clears SelectedRight, so the work
            // item's ChangeRight commands do nothing.
            if (right != this.WorkItem.State["Torderel.Security.AccessManagement.SelectedRight"])
            {
                this.WorkItem.State["Torderel.Security.AccessManagement.SelectedRight"] = right;
            }
        }

        private void SaveSplitter()
        {
            if (this.settingsRead)
            {
                this.SettingsManager.WriteSettings(new SplittContainerSettings { DistanceSplitContainer1 = this.splitContainer1.SplitterDistance }, this.Key);
            }
        }

        /// <summary>
        /// Columns must come in pairs, because an odd count puts columns[i + 1] out of range.
        /// AutoGenerateColumns is off, so table columns not named here stay hidden.
        /// </summary>
        internal static DataGridView Grid(string name, params string[] columns)
        {
            var grid = new DataGridView
            {
                Name = name,
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AutoGenerateColumns = false,
                MultiSelect = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            for (var i = 0; i < columns.Length; i += 2)
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = columns[i], DataPropertyName = columns[i], HeaderText = columns[i + 1] });
            }
            return grid;
        }
    }
}
