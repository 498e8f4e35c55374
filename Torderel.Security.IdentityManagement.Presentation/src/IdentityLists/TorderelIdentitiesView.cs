/*
 * The list of TORDEREL identities: their names in a searchable grid with the grouping and
 * hidden-search toggles and a loading notice. Selecting rows activates the identities; the add
 * link, a double-click or Enter add or edit one; an identity the IAM manager reports as changed is
 * reloaded.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework.EventModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.StateModel;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    [SmartPart(Id)]
    public sealed class TorderelIdentitiesView : ListViewBase
    {
        public const string Id = "Torderel.Security.IdentityManagement.Presentation.IdentityLists.TorderelIdentitiesView";

        /// <summary>
        /// Kept so that the change handlers can reach the controller, and so that OnTearingDown can
        /// unsubscribe from the service.
        /// </summary>
        private readonly UserContentController controller;
        private readonly IIamManager iamManager;

        /// <summary>
        /// The prefix captions a column with the resource named, for example,
        /// TorderelIdentity_Surname for the column Surname.
        /// </summary>
        public TorderelIdentitiesView([Dependency(NotPresentBehavior = Torderel.Framework.ObjectBuilder.NotPresentBehavior.CreateNew)] UserContentController controller,
                                      [ServiceDependency] ISmartPartManager smartPartManager,
                                      [ServiceDependency] IIamManager iamManager)
            : base(smartPartManager, controller.WorkItem, "TorderelIdentity_")
        {
            this.controller = controller;
            this.iamManager = iamManager;
            this.AddToggles(controller);
            var loading = new Label { Text = Resource.LoadingTorderelIdentities, AutoSize = true, Visible = false };
            // The notice is re-evaluated on every property change of the controller, whatever the
            // property's name.
            controller.PropertyChanged += (sender, e) => loading.Visible = controller.LoadingTorderelIdentitiesInProgress;
            this.Bar.Controls.Add(loading);
            this.SearchIn(Resource.SearchName, "Surname", "Givenname");
            // No delete action is given, so the Delete key does nothing in this list.
            this.AddCommands(Resource.AddTorderelIdentity, controller.AddTorderelIdentity, controller.EditTorderelIdentity, null);
            // Each cell's Identifier value is cast to string; the identifiers and the number of
            // rows left visible by the search go to the controller together.
            this.Grid.SelectionChanged += (sender, e) => controller.ActivateSelectedObject(this.SelectedValues<string>("Identifier"), this.VisibleRowCount);
            this.Grid.Enter += (sender, e) => controller.GridHasFocus = true;
            this.Grid.Leave += (sender, e) => controller.GridHasFocus = false;
            // These handlers live on the service, not on the view, so OnTearingDown must remove
            // them. Without that, the service would keep the view reachable and would go on
            // reloading identities for a view that is gone.
            iamManager.TorderelIdentityChanged += this.OnTorderelIdentityChanged;
            iamManager.TorderelIdentitiesChanged += this.OnTorderelIdentitiesChanged;
        }

        /// <summary>
        /// Runs on the user interface thread whenever the TorderelIdentities state entry changes, a
        /// single reload included, and binds a new copy of the whole list. A null value makes
        /// ToList throw an ArgumentNullException.
        /// </summary>
        [StateChanged(StateKeys.TorderelIdentities, ThreadOption.UserInterface)]
        public void OnTorderelIdentitiesLoaded(object sender, StateChangedEventArgs e)
        {
            this.ListBrowser.DataSource = new BindingList<TorderelIdentity>(((IEnumerable<TorderelIdentity>)e.NewValue).ToList());
        }

        public override void OnTearingDown()
        {
            this.iamManager.TorderelIdentityChanged -= this.OnTorderelIdentityChanged;
            this.iamManager.TorderelIdentitiesChanged -= this.OnTorderelIdentitiesChanged;
            base.OnTearingDown();
        }

        private void OnTorderelIdentityChanged(object sender, DataEventArgs<TorderelIdentity> e)
        {
            this.controller.ReloadTorderelIdentity(e.Data.Identifier);
        }

        private void OnTorderelIdentitiesChanged(object sender, DataEventArgs<IList<string>> e)
        {
            // Identifiers are reloaded one at a time. Three identifiers mean three service calls
            // and three state writes, and so three rebinds of the grid.
            foreach (var identifier in e.Data)
            {
                this.controller.ReloadTorderelIdentity(identifier);
            }
        }
    }
}
