/*
 * A page of a role's details (quick info): a list of the table its work item's State holds.
 */
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.SmartParts;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    public abstract class TorderelRoleDetailsTableView : SmartPartBase
    {
        /// <param name="columns">Property and header of each column.</param>
        protected TorderelRoleDetailsTableView(string title, params string[] columns)
        {
            this.Title = title;
            this.List = PolicyTabeView.Grid("list", columns);
            this.Controls.Add(this.List);
        }

        protected DataGridView List { get; }
    }
}
