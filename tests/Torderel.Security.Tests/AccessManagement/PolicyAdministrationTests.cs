/*
 * Drives the rights administration end to end through a shown ShellForm. Each test starts a
 * DcpmHost with edited settings for one user, registers the content page, runs the entry point and
 * opens the page. It then reads back tab texts, grid rows and the message ids recorded by the
 * Messages double. Start must run before any other helper, because it sets host and shell; Open
 * adds the page registration, and OpenPage waits for the users grid to fill. View, Rows and Cells
 * locate views and grids by control name inside the selected workspace tab.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.Arbeitsplatz.Presentation.Common;
using Torderel.Framework.Host;
using Torderel.Framework.Messages;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.Shell;
using Torderel.Security.AccessManagement.PolicyAdministration.DapEntryPlugIn;
using Torderel.Security.AccessManagement.PolicyAdministration.Presentation;
using Torderel.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.ClientInterfaces.ViewStateExchanger;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;
using Torderel.Security.IdentityManagement.Messages;
using Torderel.Security.IdentityManagement.Presentation.IdentityLists;
using Torderel.Security.Tests.Dcpm;
using Xunit;
using Idm = Torderel.Security.IdentityManagement.Presentation;

namespace Torderel.Security.Tests.AccessManagement
{
    /// <summary>
    /// The rights administration as the example's shell offers and opens it, on the IAM server stand-in's
    /// data; messages are recorded by a test double.
    /// </summary>
    public sealed partial class PolicyAdministrationTests : IDisposable
    {
        /// <summary>
        /// Key that Open registers the page's work item under; the shell function and the entry
        /// point's Execute both refer to it.
        /// </summary>
        private const string ContentPage = "Torderel.Security.AccessManagement.PolicyAdministration.ContentPage";
        /// <summary>
        /// xUnit makes a new class instance for each test, so Shown starts empty in every test.
        /// </summary>
        private readonly Messages messages = new Messages();
        /// <summary>
        /// Set by Start and null until then, which is why Dispose uses null-conditional calls.
        /// </summary>
        private DcpmHost host;
        private ShellForm shell;

        /// <summary>
        /// Rows: online with policy management is offered; offline with it is not; online without
        /// it is not.
        /// </summary>
        [Theory]
        [InlineData(false, true, true)]
        [InlineData(true, true, false)]
        [InlineData(false, false, false)]
        public void IsOfferedOnlyOnlineWithPolicyManagement(bool offline, bool policyManagement, bool offered)
        {
            // bool.ToString writes "True" or "False" into the settings element before the host
            // saves the file.
            Start("anna", offline, settings => settings.Element("PolicyManagementActive").Value = policyManagement.ToString());

            IList<Prerequisite> prerequisites = host.Root.Items.AddNew<PrerequisitesEntryPoint>().GetPrerequisites();

            // Enabled reflects whether the prerequisites hold; the callback is empty because only
            // the enabled state is checked.
            Assert.Equal(offered, shell.AddFunction("Rechteverwaltung", ContentPage, prerequisites, () => { }).Enabled);
        }

        [Fact]
        public void OpensForAPolicyAdminWithTheSubjectChosenInIdentityManagement()
        {
            // Open runs arrange after the shell is shown and before the policy entry point runs,
            // so Ben's selection in identity management already exists when the page opens.
            Open("anna", null, () =>
            {
                ((ObjectProviderManager)host.Root.Services.Get<IObjectProviderManager>(true)).Register(Idm.UIWorkItemEntryPoint.TorderelIdentitiesCommand, TorderelIdentitiesWorkItem.Id);
                // Opens the identities list in a workspace tab of its own.
                host.Root.WorkItems.AddNew<Idm.UIWorkItemEntryPoint>().Execute(Idm.UIWorkItemEntryPoint.TorderelIdentitiesCommand, null);
                // The list's grid sits under the first control of the selected tab; Single throws
                // unless exactly one list browser is there.
                var identities = (DataGridView)shell.Workspace.SelectedTab.Controls[0].Controls.OfType<IListBrowserSmartPart>().Single().PlatformGrid;
                // Rows bind later on the UI thread, so messages are pumped until at least one row
                // appears, for five seconds at most.
                DcpmHost.Pump(() => identities.Rows.Count > 0);
                // Clears any default selection so Ben is the only selected identity.
                identities.ClearSelection();
                identities.Rows.Cast<DataGridViewRow>().Single(row => Equals(row.Cells["Givenname"].Value, "Ben")).Selected = true;
            });

            Assert.Equal("Rechteverwaltung", shell.Workspace.SelectedTab.Text);
            // The page offers these three tabs in this order; the other tests rely on indexes 1
            // and 2 being Online and Ressourcen.
            Assert.Equal(new[] { "Benutzer", "Online", "Ressourcen" }, Pages.TabPages.Cast<TabPage>().Select(p => p.Text));
            // The list shows the three users before the three groups.
            Assert.Equal(new[] { "Anna Berger", "Ben Kurz", "Ada Admin", "Buchhaltung", "Kanzleileitung", "Sekretariat" }, Cells<UserTabeViewNew>("list", "Displayname"));
            // Only rows whose Effect cell holds a string are compared, so rows without an effect
            // are skipped.
            Assert.Equal(new[] { "TORDEREL Arbeitsplatz erlaubt", "Passwörter bearbeiten verboten", "Buchführung eingeschränkt erlaubt" },
                Rows<UserTabeViewNew>("rights").Where(r => r["Effect"] is string).Select(r => r["Resource"] + " " + r["Effect"]));
            Assert.Empty(messages.Shown);
        }

        [Fact]
        public void IsRefusedForAUserWhoIsNoPolicyAdmin()
        {
            // With ben logged on, the page must be refused, so OpenPage stops waiting once it sees
            // no tab open.
            Open("ben");

            Assert.Equal(new[] { "RVA83001" }, messages.Shown);
            Assert.Empty(shell.Workspace.TabPages);
        }

        /// <summary>
        /// Row one gives anna both roles and expects a warning with the page open; row two gives
        /// only PolicyAdmin and expects refusal.
        /// </summary>
        [Theory]
        [InlineData("PolicyAdmin, IamAdmin", "RVA83020", true)]
        [InlineData("PolicyAdmin", "RVA83021", false)]
        public void ManipulatedMembershipsAreWarnedForAnIamAdminAndRefusedForOthers(string iamRoles, string message, bool opened)
        {
            // edit overwrites the IamRoles of the first User element; arrange sets an error return
            // message on the identity fetched for ben before the page loads.
            Open("anna", settings => settings.Element("Users").Elements("User").First().Element("IamRoles").Value = iamRoles, () =>
                host.Root.Services.Get<IIdentityManager>(true).GetTorderelIdentity(new TorderelIdentityRequest { TorderelIdentityIdentifier = "ben" }).TorderelIdentity.ReturnMessage =
                    new ReturnMessage { MessageId = "IDM29006", MessageType = ReturnMessageType.Error });

            // Distinct lets the same id be shown several times, but only one distinct id may
            // appear.
            Assert.Equal(message, messages.Shown.Distinct().Single());
            // Opened means exactly one workspace tab, the rights administration.
            Assert.Equal(opened, shell.Workspace.TabPages.Count == 1);
        }

        [Fact]
        public void SwitchingToTheResourcesAndOnlinePagesLoadsThem()
        {
            Open("anna");
            // Before its tab is selected, the resources page has no rows.
            Assert.Empty(Rows<ResourceTabeView>("list"));

            // DoEvents lets the tab change be handled before the toolbar state is checked.
            Pages.SelectedIndex = 2;
            Application.DoEvents();
            Assert.False(Command("Rights.Deny").Enabled);
            Pages.SelectedIndex = 1;
            Application.DoEvents();
            Assert.False(Command("Ordinal.Change").Enabled);

            // Once both tabs have been selected, each shows its data.
            Assert.Equal(6, Rows<ResourceTabeView>("list").Count());
            Assert.Equal(new[] { "Anna Berger PC-ANNA", "Ben Kurz PC-BEN" }, Rows<OnlineTabeView>("list").Select(r => r["Subject"] + " " + r["Computer"]));
        }

        [Fact]
        public void IdentitiesAndGroupsChangedInTheServiceAreReloadedOnTheNextActivation()
        {
            Open("anna");
            Pages.SelectedIndex = 2;
            Application.DoEvents();
            var iam = host.Root.Services.Get<IIamManager>(true);
            iam.SaveTorderelIdentity(new TorderelIdentity { Identifier = "ben", Givenname = "Benjamin", Surname = "Kurz" });
            // A change saved in the service does not show until the page is activated again.
            Assert.Contains("Ben Kurz", Cells<UserTabeViewNew>("list", "Displayname"));

            // Activate re-activates the selected tab's view, which reloads identities and groups.
            Activate();
            Assert.Equal(new[] { "Anna Berger", "Benjamin Kurz", "Ada Admin" }, Cells<UserTabeViewNew>("list", "Displayname").Take(3));

            var group = iam.GetTorderelGroups().First();
            // Renames the first group through its "name" attribute, then saves it.
            group.IdentityAttributes["name", true].Value = "Finanzen";
            iam.SaveTorderelGroup(group);
            Activate();
            // Selecting the Belege resource shows its rights; their subject must now carry the new
            // group name.
            Pick((DataGridView)View<ResourceTabeView>().Controls.Find("list", true)[0], r => Equals(r["ResourceId"], "K0006000.Belege"));
            Assert.Equal(new object[] { "Finanzen" }, Cells<ResourceTabeView>("rights", "Subject"));
        }

        [Fact]
        public void TheUsersPageKeepsItsSplitterPosition()
        {
            Open("anna");
            Split().SplitterDistance = 123;

            // Opening again adds a second tab, and Pages then resolves inside it, so Split reads
            // the new Users page.
            OpenPage();

            Assert.Equal(2, shell.Workspace.TabPages.Count);
            Assert.Equal(123, Split().SplitterDistance);
        }

        public void Dispose()
        {
            // The shell is disposed before the host whose root work item it was built on.
            shell?.Dispose();
            host?.Dispose();
        }

        /// <summary>
        /// Throws unless the selected tab holds exactly one TabControl named tabWorkspacePolicy.
        /// </summary>
        private TabControl Pages => shell.Workspace.SelectedTab.Controls.Find("tabWorkspacePolicy", true).OfType<TabControl>().Single();

        private ToolStripItem Command(string action)
        {
            // Uses the toolbar that is not the menu strip; its items are keyed by action name.
            return shell.Controls.OfType<ToolStrip>().Single(bar => !(bar is MenuStrip)).Items[action];
        }

        private void Activate()
        {
            ((ObjectProviderManager)host.Root.Services.Get<IObjectProviderManager>(true)).Activate(shell.Workspace.SelectedTab.Controls[0]);
        }

        /// <summary>
        /// The message double and selection exchanger are added before the IAM server plug-in
        /// loads, and the shell is created last, on the finished root work item.
        /// </summary>
        private void Start(string user, bool offline = false, Action<XElement> edit = null)
        {
            host = new DcpmHost(null, user, offline, edit);
            host.Root.Services.Add<IMessageManager>(messages);
            host.Root.Services.Add<ISelectedIdentifiersExchanger>(new SelectedIdentifiersExchanger());
            host.Root.Services.Get<IPlugInManager>(true).LoadPlugIn(null, "Torderel.Security.IamServer");
            shell = new ShellForm(host.Root);
        }

        /// <summary>
        /// Starts the host as the example does and opens the rights administration from the shell.
        /// </summary>
        private void Open(string user, Action<XElement> edit = null, Action arrange = null)
        {
            Start(user, false, edit);
            ((ObjectProviderManager)host.Root.Services.Get<IObjectProviderManager>(true)).Register(ContentPage, "Torderel.Security.AccessManagement.PolicyAdministration.Workflow.MainWorkItem");
            // The shell is shown before arrange, so pages opened there appear in a visible
            // workspace.
            shell.Show();
            arrange?.Invoke();
            // The entry point is keyed by its type's full name, so OpenPage can fetch this same
            // instance.
            host.Root.WorkItems.AddNew<UIWorkItemEntryPoint>(typeof(UIWorkItemEntryPoint).FullName).Run();
            OpenPage();
        }

        /// <summary>
        /// Runs the function key and waits until the page's data is bound.
        /// </summary>
        private void OpenPage()
        {
            // Reached from Open and called directly to open a second tab.
            host.Root.WorkItems.Get<UIWorkItemEntryPoint>(typeof(UIWorkItemEntryPoint).FullName).Execute(ContentPage, null);
            // Waits at most ten seconds. It stops early if no tab is open (the page was refused)
            // or once the users list has a row. The tab count is checked first, so Rows is never
            // called on an empty workspace.
            for (var until = DateTime.Now.AddSeconds(10); DateTime.Now < until && shell.Workspace.TabPages.Count > 0 && !Rows<UserTabeViewNew>("list").Any();)
            {
                Application.DoEvents();
            }
        }

        private SplitContainer Split()
        {
            return (SplitContainer)View<UserTabeViewNew>().Controls.Find("splitContainer1", true)[0];
        }

        private Control View<TView>()
        {
            // Takes the first control of each page; Single throws unless exactly one of them is a
            // TView.
            return Pages.TabPages.Cast<TabPage>().Select(p => p.Controls[0]).OfType<TView>().Cast<Control>().Single();
        }

        private IEnumerable<DataRowView> Rows<TView>(string grid)
        {
            // The grids are bound to DataRowView rows; ToList takes a snapshot so later reloads do
            // not change the result.
            return ((DataGridView)View<TView>().Controls.Find(grid, true)[0]).Rows.Cast<DataGridViewRow>().Select(r => (DataRowView)r.DataBoundItem).ToList();
        }

        private IEnumerable<object> Cells<TView>(string grid, string column)
        {
            // Column is looked up by the bound data column's name, not the grid column's header.
            return Rows<TView>(grid).Select(r => r[column]).ToList();
        }

    }
}
