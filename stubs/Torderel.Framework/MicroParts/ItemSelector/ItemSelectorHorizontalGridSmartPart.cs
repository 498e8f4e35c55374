/*
 * Stand-in for the host framework's horizontal item selector smart part: the source list (the items
 * not in the target, found by the search box) and the target list side by side, each a grid under
 * its header and above its status (caption and number of items), with buttons that move the selected
 * items into the target and out of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel.SmartParts;

namespace Torderel.Framework.MicroParts.ItemSelector
{
    [SmartPart("Torderel.Framework.MicroParts.ItemSelector.ItemSelectorHorizontalGridSmartPart")]
    public class ItemSelectorHorizontalGridSmartPart : SmartPartBase
    {
        private readonly ItemSelectorWorkItem workItem;
        private readonly DataGridView source = Grid("source");
        private readonly DataGridView target = Grid("target");
        private readonly TextBox search = new TextBox { Name = "search", Dock = DockStyle.Fill };
        private readonly Label sourceHeader = new Label { AutoSize = true };
        private readonly Label targetHeader = new Label { AutoSize = true };
        private readonly Label sourceStatus = new Label { AutoSize = true };
        private readonly Label targetStatus = new Label { AutoSize = true };

        [InjectionConstructor]
        public ItemSelectorHorizontalGridSmartPart([Dependency] ItemSelectorWorkItem workItem)
        {
            this.workItem = workItem;
            var canChange = workItem.Options.HasFlag(ItemSelectorOptions.CanChangeTargetItems);
            var add = new Button { Name = "add", Text = ">", Enabled = canChange };
            var remove = new Button { Name = "remove", Text = "<", Enabled = canChange };
            add.Click += (sender, e) => workItem.Move(Selected(this.source), ItemSelectorTransactionType.Add);
            remove.Click += (sender, e) => workItem.Move(Selected(this.target), ItemSelectorTransactionType.Remove);
            this.source.MultiSelect = this.target.MultiSelect = workItem.Options.HasFlag(ItemSelectorOptions.CanMultiSelect);
            this.search.Visible = workItem.Options.HasFlag(ItemSelectorOptions.CanSearch);
            this.search.TextChanged += (sender, e) => this.ShowSource();
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { add, remove });
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 4 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.Controls.Add(this.sourceHeader, 0, 0);
            layout.Controls.Add(this.targetHeader, 2, 0);
            layout.Controls.Add(this.search, 0, 1);
            layout.Controls.Add(this.source, 0, 2);
            layout.Controls.Add(buttons, 1, 2);
            layout.Controls.Add(this.target, 2, 2);
            layout.Controls.Add(this.sourceStatus, 0, 3);
            layout.Controls.Add(this.targetStatus, 2, 3);
            this.Controls.Add(layout);
        }

        internal void ShowSource()
        {
            var items = this.workItem.DataItem.DataProvider.SourceItems;
            var shown = items.Where(item => !this.workItem.DataItem.DataProvider.TargetItems.Contains(item) && item.Presentation?.Visible != false
                && Convert.ToString(item.GetValue(this.workItem.SearchColumn ?? "Presentation.Text")).IndexOf(this.search.Text, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
            Fill(this.source, items, shown);
            this.sourceHeader.Text = this.workItem.DataItem.SourceHeader;
            this.sourceStatus.Text = this.workItem.DataItem.SourceStatus + ": " + shown.Count;
        }

        internal void ShowTarget()
        {
            var items = this.workItem.DataItem.DataProvider.TargetItems;
            Fill(this.target, items, items);
            this.targetHeader.Text = this.workItem.DataItem.TargetHeader;
            this.targetStatus.Text = this.workItem.DataItem.TargetStatus + ": " + items.Count;
        }

        /// <summary>
        /// Selects the target's rows of the items.
        /// </summary>
        internal void Select(IEnumerable<HierarchicalCollectionItem> items)
        {
            foreach (DataGridViewRow row in this.target.Rows)
            {
                row.Selected = items.Contains(row.Tag);
            }
        }

        private static DataGridView Grid(string name)
        {
            return new DataGridView
            {
                Name = name,
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
        }

        private static void Fill(DataGridView grid, HierarchicalCollection list, IEnumerable<HierarchicalCollectionItem> items)
        {
            grid.Rows.Clear();
            grid.Columns.Clear();
            foreach (var column in list.Columns)
            {
                grid.Columns[grid.Columns.Add(column.Path, column.Caption)].Visible = !column.Hidden;
            }
            foreach (var item in items)
            {
                grid.Rows[grid.Rows.Add(list.Columns.Select(column => item.GetValue(column.Path)).ToArray())].Tag = item;
            }
            grid.ClearSelection();
        }

        private static IEnumerable<HierarchicalCollectionItem> Selected(DataGridView grid)
        {
            return grid.SelectedRows.Cast<DataGridViewRow>().Select(row => (HierarchicalCollectionItem)row.Tag).ToList();
        }
    }
}
