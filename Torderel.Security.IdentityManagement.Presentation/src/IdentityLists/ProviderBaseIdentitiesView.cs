/*
 * The accounts of one or more providers: a searchable grid whose columns BaseIdentityGridBase
 * formats (with the providers' own columns the controller adds) and whose rows a
 * BaseIdentityBindingList keeps, built anew when the controller's accounts change. Selecting rows
 * selects and activates the accounts; the add link, a double-click or Enter and the Delete key add,
 * edit or delete them.
 */
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.ServiceModel;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    [SmartPart(Id)]
    public sealed class ProviderBaseIdentitiesView : ListViewBase
    {
        public const string Id = "Torderel.Security.IdentityManagement.Presentation.IdentityLists.ProviderBaseIdentitiesView";

        public ProviderBaseIdentitiesView([Dependency(NotPresentBehavior = Torderel.Framework.ObjectBuilder.NotPresentBehavior.CreateNew)] ProviderBaseIdentitiesController controller,
                                          [ServiceDependency] ISmartPartManager smartPartManager)
            : base(smartPartManager, controller.WorkItem, null)
        {
            var workItem = (UIWorkItem)controller.WorkItem;
            var arguments = controller.GetBaseIdentityEventArgs;
            arguments.InitialShowDomainColumn = true;
            arguments.InitialShowTorderelIdentityDisplayNameColumn = true;
            new BaseIdentityGridBase(this, workItem).SubscribeGrid(this, workItem, arguments, this.Grid);
            controller.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "BaseIdentities")
                {
                    this.ListBrowser.DataSource = new BaseIdentityBindingList(workItem, controller.BaseIdentities, arguments.ShowBaseIdentityListArguments.AdditionalBaseIdentityAttributes);
                }
            };
            this.SearchIn(Resource.SearchName, "LastName", "FirstName", "LogonName");
            this.AddCommands(Resource.AddBaseIdentity, controller.OnStartAddBaseIdentityWorkItem, controller.OnStartEditBaseIdentityWorkItem, controller.OnStartDeleteBaseIdentitiesWorkItem);
            this.Grid.SelectionChanged += (sender, e) =>
            {
                controller.SelectedBaseIdentities = this.SelectedValues<BaseIdentity>("BaseIdentity");
                controller.ActivateSelectedObject(this.VisibleRowCount);
            };
            this.Grid.Enter += (sender, e) => controller.SetGridHasFocus(true);
            this.Grid.Leave += (sender, e) => controller.SetGridHasFocus(false);
        }
    }
}
