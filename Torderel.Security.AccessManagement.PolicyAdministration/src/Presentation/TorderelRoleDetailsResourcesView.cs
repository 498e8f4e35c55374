/*
 * The resources page of a role's details: its base rules; the restriction values of the selected
 * rule's resource are shown by the role details.
 */
using System.Data;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.StateModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    [SmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.TorderelRoleDetailsResourcesView")]
    public class TorderelRoleDetailsResourcesView : TorderelRoleDetailsTableView
    {
        /// <summary>
        /// The base class takes the page title, then a data property name and a column header for
        /// each of the four columns: resource, resource path, resource type and effect.
        /// </summary>
        public TorderelRoleDetailsResourcesView()
            : base(Common.Header_RessourcenTabe, "Resource", Common.Column_Resource, "ResourcePath", Common.Column_ResourcePath, "ResourceType", Common.Column_ResourceType, "Effect", Common.Column_Effect)
        {
            this.List.SelectionChanged += (sender, e) =>
            {
                // CurrentRow is null when no row is selected, and the cast gives null if the row
                // is not bound to a DataRowView; in both cases nothing is reported.
                var row = this.List.CurrentRow?.DataBoundItem as DataRowView;
                if (row != null)
                {
                    this.RoleDetails.ResourceSelectedInDetails(row.Row);
                }
            };
        }

        /// <summary>
        /// The selection handler uses this without a null check, so it must be injected before any
        /// row is selected.
        /// </summary>
        [Dependency]
        public ITorderelRoleDetailsWorkItem RoleDetails { get; set; }

        [StateChanged("Torderel.Security.AccessManagement.TorderelRoleDetailsResources")]
        public void OnResourcesChanged(object sender, StateChangedEventArgs e)
        {
            // Each change of the resources state key replaces the grid's whole data source with
            // the new value.
            this.List.DataSource = e.NewValue;
        }
    }
}
