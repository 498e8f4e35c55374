/*
 * The administration history: the controller's entries (its DataSet's table) in a searchable grid
 * with the grouping and hidden-search toggles and the number of entries. A double-click or Enter
 * opens the selected entry; the print topic prints the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework.EventModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.Windows.Controls;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    /// <summary>
    /// Registers the view under Id, the same key AdminProtocolWorkItem returns as its ViewId.
    /// </summary>
    [SmartPart(Id)]
    public sealed class AdminProtocolView : ListViewBase
    {
        public const string Id = "Torderel.Security.IdentityManagement.Presentation.IdentityLists.AdminProtocolView";

        private readonly AdminProtocolController controller;

        /// <summary>
        /// The controller is created when the work item has none, and its work item becomes the
        /// base view's work item.
        /// </summary>
        public AdminProtocolView([Dependency(NotPresentBehavior = Torderel.Framework.ObjectBuilder.NotPresentBehavior.CreateNew)] AdminProtocolController controller,
                                 [ServiceDependency] ISmartPartManager smartPartManager)
            : base(smartPartManager, controller.WorkItem, null)
        {
            this.controller = controller;
            this.AddToggles(controller);
            var count = new Label { AutoSize = true };
            this.Bar.Controls.Add(count);
            // Everything that depends on the entries waits for the controller's DataSet to change,
            // because no DataSet is read while the view is being built.
            controller.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "DataSet")
                {
                    // The count is stored on the controller before the label is formatted from it,
                    // so the controller and the label agree; an empty table shows 0.
                    controller.HistoryEntriesCount = controller.DataSet.Tables[0].Rows.Count;
                    count.Text = string.Format(Resource.HistoryEntriesCount, controller.HistoryEntriesCount);
                    this.ListBrowser.DataSource = controller.DataSet;
                    // Search covers every column of the first table, so a table with columns A and
                    // B is searched in both.
                    this.SearchIn(Resource.SearchHistory, controller.DataSet.Tables[0].Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray());
                }
            };
            this.AddCommands(null, null, controller.ActivateSelectedObject, null);
        }

        /// <summary>
        /// The selected entry's values by column.
        /// </summary>
        public IDictionary<string, string> SelectedEntry
        {
            get
            {
                // Single throws unless exactly one row is selected.
                var row = this.Grid.Selection.Rows.Single();
                // Keys are the first table's column names; Convert.ToString turns null and DBNull
                // cells into empty strings.
                return this.controller.DataSet.Tables[0].Columns.Cast<DataColumn>().ToDictionary(column => column.ColumnName, column => Convert.ToString(row.GridCellsEx[column.ColumnName].Value));
            }
        }

        /// <summary>
        /// Runs when AdminProtocolWorkItem raises Print from File.Print, published in work item
        /// scope.
        /// </summary>
        [EventSubscription(AdminProtocolWorkItem.PrintTopic)]
        public void PrintHistory(object sender, EventArgs e)
        {
            this.Grid.NameOfResult = this.Title;
            this.Grid.Print(new PrintPageHeaderFooter(this.Title), new PrintPageHeaderFooter(string.Empty), GridPrintMode.Grid);
        }
    }
}
