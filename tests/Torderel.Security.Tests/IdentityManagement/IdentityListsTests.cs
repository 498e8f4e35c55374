/*
 * Drives the identity management's four list pages through a real ShellForm on a DcpmHost with the
 * IamServer plug-in loaded. The tests read back the grid, the page work item's state and the
 * context's active objects. Open must run first in every test: it builds host and shell, maps the
 * command to its work item, executes the command and pumps until the grid has rows, filling the
 * view and grid fields the helpers use. Dialogs are answered by callbacks armed with
 * DcpmHost.OnIdle before the action that opens them. Pump waits for changes that arrive after an
 * action returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.Arbeitsplatz.Presentation.Common;
using Torderel.Framework.ActionModel;
using Torderel.Framework.Host;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.Shell;
using Torderel.Framework.Windows.Controls;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.IdentityManagement.ClientInterfaces.ViewStateExchanger;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;
using Torderel.Security.IdentityManagement.Presentation;
using Torderel.Security.IdentityManagement.Presentation.IdentityLists;
using Torderel.Security.Tests.Dcpm;
using Xunit;

namespace Torderel.Security.Tests.IdentityManagement
{
    /// <summary>
    /// The identity management's lists (TORDEREL identities, accounts, data-centre users, history) as the
    /// example's shell opens them, on the IAM server stand-in's data.
    /// </summary>
    public sealed class IdentityListsTests : IDisposable
    {
        /// <summary>
        /// Set by Open and released in Dispose; they stay null until a test opens a page.
        /// </summary>
        private DcpmHost host;
        private ShellForm shell;
        private Control view;
        private ExtendedGrid grid;

        [Fact]
        public void IdentityListShowsTheIdentitiesAddsAndEditsThem()
        {
            Open(UIWorkItemEntryPoint.TorderelIdentitiesCommand, TorderelIdentitiesWorkItem.Id);

            // Expected in the order the grid shows them, not sorted; Rows joins the named cells
            // with spaces.
            Assert.Equal(new[] { "Berger Anna", "Kurz Ben", "Admin Ada" }, Rows("Surname", "Givenname"));
            // Sorted so that only the set of visible headers counts, not their order.
            Assert.Equal(new[] { "Nachname", "Vorname" }, grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText).OrderBy(c => c));
            Assert.False(Find<Label>("TORDEREL-Identitäten werden geladen ...").Visible);

            // Armed before File.New so that the names dialog it opens is filled and confirmed; the
            // new identity is expected as the last row.
            AnswerNames("Clara", "Datz");
            Execute("File.New");
            Assert.Equal("Datz Clara", Rows("Surname", "Givenname").Last());

            Select("Givenname", "Ben");
            // Selecting a row makes its identity the active context object, whose Identifiers
            // value is ben here.
            Assert.Equal("ben", ActiveObject("TorderelIdentity")["Identifiers"]);
            AnswerNames("Benjamin", "Kurz");
            // Enter opens the selected identity for editing; after the rename the row is still
            // expected at index 1.
            Enter();
            Assert.Equal("Kurz Benjamin", Rows("Surname", "Givenname")[1]);
        }

        [Fact]
        public void TogglesGroupTheListAndHideTheSearch()
        {
            Open(UIWorkItemEntryPoint.TorderelIdentitiesCommand, TorderelIdentitiesWorkItem.Id);
            var listBrowser = view.Controls.OfType<IListBrowserSmartPart>().Single();

            Find<CheckBox>("Gruppieren").Checked = true;
            Find<CheckBox>("Suche ausblenden").Checked = true;
            Assert.True(listBrowser.AllowGroupBy);
            Assert.False(listBrowser.IsSearchVisible);
            // Grouping is also written to the page's ViewGroupField state.
            Assert.Equal(true, Page.State[StateKeys.ViewGroupField]);

            // State to view: setting EditSearch to false must clear the checkbox, which follows
            // later, so Pump waits for it.
            Page.State[StateKeys.EditSearch] = false;
            DcpmHost.Pump(() => !Find<CheckBox>("Suche ausblenden").Checked);
            Assert.False(Find<CheckBox>("Suche ausblenden").Checked);
            Assert.True(listBrowser.IsSearchVisible);
        }

        [Fact]
        public void AccountListAddsTheColumnsOfItsProviders()
        {
            Open(UIWorkItemEntryPoint.BaseIdentitiesCommand, ProviderBaseIdentitiesWorkItem.Id);

            Assert.Equal(new[] { "Mitarbeiternummer", "Container" }, new[] { "AdditionalColumnObject1", "AdditionalColumnObject2" }.Select(c => grid.Columns[c]).Where(c => c.Visible).Select(c => c.HeaderText));
            Assert.Equal("E-Mail", grid.Columns["Email"].HeaderText);
            // Null cells join as empty text, hence the double spaces. Rows with an empty logon
            // name, or the logon name amuster, are skipped.
            Assert.Equal(new[] { "anna 17  Anna Berger Aktiv", "admin 1  Ada Admin Aktiv", "bkurz  OU=Staff,DC=kanzlei,DC=local Ben Kurz Inaktiv", "praktikum  CN=Users,DC=kanzlei,DC=local  " },
                Rows("LogonName", "AdditionalColumnObject1", "AdditionalColumnObject2", "TorderelIdentityDisplayName", "Tag").Where(r => !r.StartsWith(" ") && !r.StartsWith("amuster")));

            // Writes the key with its own value through the state setter; the controller is then
            // expected to hold that same provider list in its arguments.
            Page.State[StateKeys.LoadedProviders] = Page.State[StateKeys.LoadedProviders];
            Assert.Equal((IEnumerable<IdentityProviderInfo>)Page.State[StateKeys.LoadedProviders], Page.Items.OfType<ProviderBaseIdentitiesController>().Single().GetBaseIdentityEventArgs.ShowBaseIdentityListArguments.IdentityProviderInfos);
        }

        [Fact]
        public void SelectingAndOpeningAnAccountGoToTheWorkItem()
        {
            Open(UIWorkItemEntryPoint.BaseIdentitiesCommand, ProviderBaseIdentitiesWorkItem.Id);

            Select("LogonName", "bkurz");
            Assert.Equal("bkurz", ActiveObject("BaseIdentity")["Identifiers"]);
            AnswerNames("Benno", "Kurz");
            Enter();
            // The edit lands after Enter returns, so Pump waits until the reloaded list shows
            // Benno.
            DcpmHost.Pump(() => Rows("FirstName").Contains("Benno"));
            Assert.Contains("bkurz Benno Kurz", Rows("LogonName", "FirstName", "LastName"));

            Select("LogonName", "praktikum");
            Execute("Edit.Delete");
            // The delete also lands later, so Pump waits until the row is gone.
            DcpmHost.Pump(() => !Rows("LogonName").Contains("praktikum"));
            Assert.DoesNotContain("praktikum", Rows("LogonName"));
        }

        [Fact]
        public void DataCenterListShowsTheUsersFlagsAndLinkedUser()
        {
            Open(UIWorkItemEntryPoint.DataCenterBaseIdentitiesCommand, DataCenterBaseIdentitiesWorkItem.Id);

            // Roth has no linked TORDEREL user, so the display name is empty and the joined row
            // ends in a space.
            Assert.Equal(new[] { "100234 Berger True False True Anna Berger", "100235 Roth False True False " }, Rows("Identifier", "LastName", "SmartCardFlag", "NpaFlag", "LinkedWithTorderelUserFlag", "LinkedTorderelUserDisplayName"));
            Assert.Equal("TORDEREL-Benutzer", grid.Columns["LinkedTorderelUserDisplayName"].HeaderText);
        }

        [Fact]
        public void HistoryShowsTheEntriesTheirCountAndOpensOne()
        {
            Open(UIWorkItemEntryPoint.AdminProtocolCommand, AdminProtocolWorkItem.Id);

            Assert.Equal(new[] { "Ada Admin Anna Berger", "Anna Berger Ben Kurz", "Anna Berger Ben Kurz" }, Rows("Benutzer", "Objekt"));
            // The count in the page state matches the three rows, and the count label must read
            // exactly 3 Einträge.
            Assert.Equal(3, Page.State[StateKeys.HistoryEntriesCount]);
            Assert.NotNull(Find<Label>("3 Einträge"));

            // Select's Single needs exactly one Verknüpft row; Enter then opens that entry.
            Select("Aktion", "Verknüpft");
            Enter();
            Assert.Equal("Konto bkurz verknüpft", ActiveObject("AdminProtocolEntry")["Beschreibung"]);

            // The search box is the only TextBox two levels below the view's children. Typing
            // verknüpft is expected to leave one of the two Anna Berger and Ben Kurz rows.
            view.Controls.OfType<Control>().SelectMany(c => c.Controls.OfType<Control>()).SelectMany(c => c.Controls.OfType<TextBox>()).Single().Text = "verknüpft";
            Assert.Equal(new[] { "Anna Berger Ben Kurz" }, Rows("Benutzer", "Objekt"));
        }

        public void Dispose()
        {
            // Null-conditional because a test can fail before Open sets the fields; the shell is
            // disposed before the host it was built on.
            shell?.Dispose();
            host?.Dispose();
        }

        /// <summary>
        /// Single throws unless exactly one content page work item exists under the root.
        /// </summary>
        private WorkItem Page => host.Root.WorkItems.OfType<ContentPageWorkItem>().Single();

        /// <summary>
        /// Opens the page as the example's shell does.
        /// </summary>
        private void Open(string command, string workItemId)
        {
            host = new DcpmHost(null);
            // The plug-in and the exchanger are added before the shell is built, and the command
            // is mapped to its work item id before Execute runs it.
            host.Root.Services.Get<IPlugInManager>(true).LoadPlugIn(null, "Torderel.Security.IamServer");
            host.Root.Services.Add<ISelectedIdentifiersExchanger>(new SelectedIdentifiersExchanger());
            shell = new ShellForm(host.Root);
            ((ObjectProviderManager)host.Root.Services.Get<IObjectProviderManager>(true)).Register(command, workItemId);
            shell.Show();
            var entryPoint = host.Root.WorkItems.AddNew<UIWorkItemEntryPoint>();
            entryPoint.Run();
            entryPoint.Execute(command, null);
            // The page is the first control of the selected tab; its rows load after Execute
            // returns, so Pump waits for them.
            view = shell.Workspace.SelectedTab.Controls[0];
            grid = (ExtendedGrid)view.Controls.OfType<IListBrowserSmartPart>().Single().PlatformGrid;
            DcpmHost.Pump(() => grid.Rows.Count > 0);
        }

        private void Execute(string action)
        {
            host.Root.Services.Get<ActionManager>(true).Execute(action);
            Application.DoEvents();
        }

        /// <summary>
        /// Presses Enter on the grid's selected row.
        /// </summary>
        private void Enter()
        {
            // ProcessDialogKey is non-public, so reflection calls it with Enter as a key press
            // would; DoEvents then runs what the call queued.
            typeof(ExtendedGrid).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { Keys.Enter });
            Application.DoEvents();
        }

        private IDictionary<string, string> ActiveObject(string key)
        {
            // Exactly one active object must carry the key; its Data maps field names such as
            // Identifiers to strings.
            return host.Root.Services.Get<IContextMasterService>(true).ActiveContext.GetActiveObjects().Single(o => o.Key == key).Data;
        }

        private void Select(string column, string value)
        {
            grid.ClearSelection();
            // The selection is cleared first so that only the matching row stays selected; Equals
            // copes with null cells, and Single needs exactly one match.
            grid.Rows.Cast<DataGridViewRow>().Single(row => Equals(row.Cells[column].Value, value)).Selected = true;
        }

        private T Find<T>(string text)
            where T : Control
        {
            // Searches only the view's single FlowLayoutPanel and matches the control text
            // exactly.
            return view.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<T>().Single(c => c.Text == text);
        }

        /// <summary>
        /// Fills the next names dialog and presses OK.
        /// </summary>
        private static void AnswerNames(string firstName, string lastName)
        {
            // The probe looks through the open forms for a NamesDialogView; the action passed with
            // it fills both name fields and clicks OK.
            DcpmHost.OnIdle(() => Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<NamesDialogView>()).FirstOrDefault(), dialog =>
            {
                dialog.Controls.Find("firstName", true)[0].Text = firstName;
                dialog.Controls.Find("lastName", true)[0].Text = lastName;
                ((Button)dialog.Controls.Find("OK", true)[0]).PerformClick();
            });
        }

        private IList<string> Rows(params string[] columns)
        {
            // Each row becomes its named cells joined by single spaces, with null cells as empty
            // text; ToList takes a snapshot.
            return grid.Rows.Cast<DataGridViewRow>().Select(row => string.Join(" ", columns.Select(c => row.Cells[c].Value))).ToList();
        }
    }
}
