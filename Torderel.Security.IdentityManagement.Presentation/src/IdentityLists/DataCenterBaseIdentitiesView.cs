/*
 * The data-centre users: the controller's rows (names, contact data, flags and the linked
 * TORDEREL user) in a searchable grid. Selecting rows selects and activates the users' accounts;
 * the add link, a double-click or Enter and the Delete key add, edit or delete them.
 */
using System;
using System.Linq;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.ServiceModel;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    [SmartPart(Id)]
    public sealed class DataCenterBaseIdentitiesView : ListViewBase
    {
        public const string Id = "Torderel.Security.IdentityManagement.Presentation.IdentityLists.DataCenterBaseIdentitiesView";

        private readonly DataCenterBaseIdentitiesController controller;

        public DataCenterBaseIdentitiesView([Dependency(NotPresentBehavior = Torderel.Framework.ObjectBuilder.NotPresentBehavior.CreateNew)] DataCenterBaseIdentitiesController controller,
                                            [ServiceDependency] ISmartPartManager smartPartManager)
            : base(smartPartManager, controller.WorkItem, "DataCenterUser_")
        {
            this.controller = controller;
            this.SearchIn(Resource.SearchName, "LastName", "FirstName");
            this.AddCommands(Resource.AddBaseIdentity, controller.OnStartAddBaseIdentityWorkItem, controller.OnStartEditBaseIdentityWorkItem, controller.OnStartDeleteBaseIdentitiesWorkItem);
            this.Grid.SelectionChanged += (sender, e) =>
            {
                var identifiers = this.SelectedValues<int>("Identifier").Select(identifier => identifier.ToString()).ToList();
                controller.SelectedBaseIdentities = controller.Data.BaseIdentities.Where(user => identifiers.Contains(user.Identifier)).ToList();
                controller.ActivateSelectedObject(this.VisibleRowCount);
            };
        }

        /// <summary>
        /// The controller's rows, refilled in place, are bound once the grid is in its window.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.ListBrowser.DataSource = this.controller.DataCenterUsers;
        }
    }
}