/*
 * Drives the role quick info through the shell as a user would. OpenQuickInfo opens the users page
 * as anna, registers the quick info and the history link with JoinQuickInfo, picks a subject,
 * executes the quick-info page and waits on the title. The other helpers find the quick info's tab
 * control, the one view of a type among its tabs and that view's "list" grid, and read bound rows
 * back as DataRowView. Each assertion then compares the role data PolicyManager builds from its
 * Right, Value and Change elements with what the pages show.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.Host;
using Torderel.Security.AccessManagement.PolicyAdministration.DapEntryPlugIn;
using Torderel.Security.AccessManagement.PolicyAdministration.Presentation;
using Torderel.Security.Tests.Dcpm;
using Xunit;

namespace Torderel.Security.Tests.AccessManagement
{
    /// <summary>
    /// The quick info of the role of the subject selected on the users page and the role history link,
    /// registered and started as the example does.
    /// </summary>
    public sealed partial class PolicyAdministrationTests
    {
        /// <summary>
        /// OpenQuickInfo and the history link's action both execute this page through
        /// UIWorkItemEntryPoint, so both reach the same role-details title.
        /// </summary>
        private const string QuickInfoPage = "Torderel.Security.AccessManagement.PolicyAdministration.PolicyQuickInfoPage";

        [Fact]
        public void TheQuickInfoOfARoleShowsItsCommonRowMembersBaseRulesAndHistory()
        {
            OpenQuickInfo("Ben Kurz");

            // The four tab texts are compared in order, so a page that is added, dropped or moved
            // fails here.
            Assert.Equal(new[] { "Allgemein", "Mitglieder", "Ressourcen", "Historie" }, QuickInfoPages.TabPages.Cast<TabPage>().Select(p => p.Text));
            Assert.Equal(new[] { "Ben Kurz" }, QuickInfoRows<TorderelRoleDetailsCommonView>().Select(r => r["Displayname"]));
            // Ben Kurz is an identity, not a group, so his role has one identity subject; the
            // display name joins given name and surname, and the state is the active state every
            // represented identity gets.
            Assert.Equal(new[] { "Ben Kurz Ben Kurz aktiv" }, QuickInfoRows<TorderelRoleDetailsSubjectsView>().Select(r => r["Displayname"] + " " + r["Givenname"] + " " + r["Surname"] + " " + r["State"]));
            // One row per Right element of the subject, in data order; the effect text tells a
            // restricted permit from a plain one by the Restricted attribute.
            Assert.Equal(new[] { "TORDEREL Arbeitsplatz Programm erlaubt", "Passwörter bearbeiten Funktion verboten", "Buchführung Datenressource eingeschränkt erlaubt" },
                QuickInfoRows<TorderelRoleDetailsResourcesView>().Select(r => r["Resource"] + " " + r["ResourceType"] + " " + r["Effect"]));
            // The history rows are the subject's Change elements, each shown with the person named
            // in its By attribute.
            Assert.Equal(new[] { "Anna Berger angelegt", "Anna Berger geändert" }, QuickInfoRows<TorderelRoleDetailsHistoryView>().Select(r => r["ChangedBy"] + " " + r["Change"]));
        }

        [Fact]
        public void AnUnknownRoleGivesTheNoDetailsMessage()
        {
            OpenQuickInfo("Ben Kurz");
            // The identifier is neither an identity nor a group, so GetTorderelRoles answers with
            // success but no role.
            var role = new ActiveObjectContext { Key = "TorderelRole", Type = "BROWSING" };
            role.Data["TorderelRoleIdentifier"] = "nobody";

            host.Root.Services.Get<IContextMasterService>(true).ActiveContext.ActivateActiveObjects(role);
            DcpmHost.Pump(() => messages.Shown.Any());

            // Exactly one message, and the common page keeps no row of the Ben Kurz role shown
            // before.
            Assert.Equal(new[] { "Torderel.Security.AccessManagement.NoDetailsForTorderelRolePa" }, messages.Shown);
            Assert.Empty(QuickInfoRows<TorderelRoleDetailsCommonView>());
        }

        [Fact]
        public void SelectingADataResourceShowsItsRestrictionValuesAndAnotherResourceClearsThem()
        {
            OpenQuickInfo("Ben Kurz");

            // Buchführung is Ben Kurz's restricted permit; its two Value elements become the
            // obValues table's rows.
            Pick(QuickInfoList<TorderelRoleDetailsResourcesView>(), r => Equals(r["Resource"], "Buchführung"));
            Assert.Equal(new[] { "10001", "10002" }, RestrictionValues());

            // The table is cleared before each fill and the permit on TORDEREL Arbeitsplatz has no
            // Value elements, so 10001 and 10002 do not linger.
            Pick(QuickInfoList<TorderelRoleDetailsResourcesView>(), r => Equals(r["Resource"], "TORDEREL Arbeitsplatz"));
            Assert.Empty(RestrictionValues());
        }

        [Fact]
        public void TheRoleHistoryLinkIsEnabledAndVisibleAndOpensTheQuickInfo()
        {
            // No OpenQuickInfo here: only the context link opens the quick info.
            Open("anna");
            JoinQuickInfo();
            Pick(Grid("list"), r => Equals(r["Displayname"], "Ben Kurz"));

            // Single holds because JoinQuickInfo registers just one link for the TorderelRole key.
            var link = shell.Links.DropDownItems.Cast<ToolStripItem>().Single();
            Assert.True(link.Enabled && link.Available);
            // Runs the registered action, the same Execute call OpenQuickInfo makes.
            link.PerformClick();
            DcpmHost.Pump(() => shell.QuickInfo.Text.EndsWith("Ben Kurz"));

            Assert.Equal("Rollendetails: Ben Kurz", shell.QuickInfo.Text);
        }

        private TabControl QuickInfoPages => (TabControl)shell.QuickInfo.Controls.Find("pages", true)[0];

        /// <summary>
        /// The example's lines: the role quick info and the role history link.
        /// </summary>
        private void JoinQuickInfo()
        {
            // Without this registration, activating a TorderelRole object fills no quick info,
            // which the unknown-role test depends on.
            host.Root.Services.Get<QuickInfoManager>(true).Register("TorderelRole", "Torderel.Security.AccessManagement.PolicyAdministration.Workflow.RoleDetailsWorkItem");
            host.Root.Services.Get<ContextLinkManager>(true).Register("TorderelRole", "Historie der Rolle", QuickInfoPage,
                "Torderel.Security.AccessManagement.PolicyAdministration.Workflow.ContextLinksValidators.HistoryTorderelRoleContextLinksValidator",
                () => host.Root.WorkItems.Get<UIWorkItemEntryPoint>(typeof(UIWorkItemEntryPoint).FullName).Execute(QuickInfoPage, null));
        }

        /// <summary>
        /// Selects the subject on the users page and runs the quick-info command, until its role's details are bound.
        /// </summary>
        private void OpenQuickInfo(string subject)
        {
            Open("anna");
            JoinQuickInfo();
            Pick(Grid("list"), r => Equals(r["Displayname"], subject));
            host.Root.WorkItems.Get<UIWorkItemEntryPoint>(typeof(UIWorkItemEntryPoint).FullName).Execute(QuickInfoPage, null);
            // The title ends with the subject's name only once the chosen role's details have
            // arrived.
            DcpmHost.Pump(() => shell.QuickInfo.Text.EndsWith(subject));
        }

        private TView QuickInfoView<TView>()
        {
            // Looks only at the first control of each tab; Single throws unless exactly one tab
            // hosts a view of the type.
            return QuickInfoPages.TabPages.Cast<TabPage>().Select(p => p.Controls[0]).OfType<TView>().Single();
        }

        private DataGridView QuickInfoList<TView>()
        {
            // The cast goes through object because TView is unconstrained. The tab is selected and
            // events pumped first so that a grid on a tab never shown has built its rows before
            // they are read.
            QuickInfoPages.SelectedTab = (TabPage)((Control)(object)QuickInfoView<TView>()).Parent;
            Application.DoEvents();
            return (DataGridView)((Control)(object)QuickInfoView<TView>()).Controls.Find("list", true)[0];
        }

        private IEnumerable<DataRowView> QuickInfoRows<TView>()
        {
            return QuickInfoList<TView>().Rows.Cast<DataGridViewRow>().Select(r => (DataRowView)r.DataBoundItem).ToList();
        }

        private IEnumerable<object> RestrictionValues()
        {
            // obValues is searched in the whole quick info; its rows carry the Value column
            // ObValuesDetailsToDataTable fills.
            return ((DataGridView)shell.QuickInfo.Controls.Find("obValues", true)[0]).Rows.Cast<DataGridViewRow>().Select(r => ((DataRowView)r.DataBoundItem)["Value"]).ToList();
        }
    }
}
