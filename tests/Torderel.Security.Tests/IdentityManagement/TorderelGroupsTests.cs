/*
 * Tests the TORDEREL groups tab and the read-only groups dialog, both opened through the
 * UIWorkItemEntryPoint of a shell on a DcpmHost logged on as a given user. Open builds host, shell
 * and entry point and waits for the grid to fill. Tests then act through the action manager or the
 * IIamManager service and read the grid back with Rows: group name, description, source and user
 * count. Dialogs are answered by callbacks armed with DcpmHost.OnIdle before the action or command
 * that shows them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.Arbeitsplatz.Presentation.Common;
using Torderel.Framework.ActionModel;
using Torderel.Framework.Host;
using Torderel.Framework.SettingsModel;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.Shell;
using Torderel.Framework.Windows.Controls;
using Torderel.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Presentation;
using Torderel.Security.IdentityManagement.Presentation.Groups;
using Torderel.Security.Tests.Dcpm;
using Xunit;

namespace Torderel.Security.Tests.IdentityManagement
{
    /// <summary>
    /// The TORDEREL groups tab and the read-only groups dialog as the example's shell opens them, on the
    /// IAM server stand-in's groups.
    /// </summary>
    public sealed class TorderelGroupsTests : IDisposable
    {
        /// <summary>
        /// Set by Open; the entry point is kept because the read-only dialog test executes a second
        /// command on it.
        /// </summary>
        private DcpmHost host;
        private ShellForm shell;
        private UIWorkItemEntryPoint entryPoint;
        private ExtendedGrid grid;

        [Fact]
        public void TabListsTheServiceGroupsAndFollowsTheService()
        {
            Open("anna");

            // Sekretariat has no description, which gives two spaces in a row.
            Assert.Equal(new[] { "Buchhaltung Finanz- und Lohnbuchhaltung TORDEREL 2", "Kanzleileitung Partner der Kanzlei TORDEREL 1", "Sekretariat  Active Directory 1" }, Rows());
            Assert.Equal("Gruppenname", grid.Columns["GroupName"].HeaderText);
            Assert.False(grid.Columns["Identifier"].Visible);

            var group = new TorderelGroup();
            group.IdentityAttributes["name", true].Value = "Lohn";
            // Saved through the service, not the UI. The tab is expected to pick the group up by
            // itself, so Pump waits for the fourth row.
            Iam.SaveTorderelGroup(group);
            DcpmHost.Pump(() => Rows().Count() == 4);

            // The new group has no members, hence a user count of 0.
            Assert.Equal("Lohn  TORDEREL 0", Rows().Last());
        }

        [Fact]
        public void GroupsAreAddedEditedAndDeletedThroughTheService()
        {
            Open("anna");
            // Armed before File.New, which opens the group dialog.
            AnswerDialog("Lohn", "Lohnbuchhaltung");
            Execute("File.New");
            Assert.Equal("Lohn Lohnbuchhaltung TORDEREL 0", Rows().Last());

            // Index 3 is the group just added, the last of four rows; it stays selected for the
            // delete further down.
            grid.Rows[3].Selected = true;
            // A null description leaves that field as it is, so only the name changes.
            AnswerDialog("Löhne", null);
            Execute("Edit.EditEntry");
            Assert.Equal("Löhne Lohnbuchhaltung TORDEREL 0", Rows().Last());

            Execute("Torderel.Security.IdentityManagement.DeleteTorderelGroup");
            Assert.Equal(3, Rows().Count());
            // The service, not only the grid, must be back to the three original groups.
            Assert.Equal(new[] { "Buchhaltung", "Kanzleileitung", "Sekretariat" }, Iam.GetTorderelGroups().Select(g => g.GetStringValue("name")));
        }

        [Theory]
        [InlineData("anna", true)]
        [InlineData("ben", false)]
        public void GroupsAreAddedOnlyWithTheGroupManagementRole(string user, bool allowed)
        {
            Open(user);

            // The add-new link's caption should be non-empty exactly when adding is allowed, and
            // File.New executable in the same case: anna yes, ben no.
            Assert.Equal(allowed, shell.Workspace.SelectedTab.Controls[0].Controls.OfType<IListBrowserSmartPart>().Single().AddNewLinkCaption.Length > 0);
            Assert.Equal(allowed, host.Root.Services.Get<ActionManager>(true).GetStatus("File.New").Executable);
        }

        [Fact]
        public void PrintPrintsTheGroups()
        {
            Open("anna");
            string printed = null;
            // Closes the print preview once it shows and keeps its document name for the
            // assertion.
            DcpmHost.OnIdle(() => Application.OpenForms.OfType<PrintPreviewDialog>().FirstOrDefault(), preview =>
            {
                printed = preview.Document.DocumentName;
                preview.Close();
            });

            Execute("File.Print");

            Assert.Equal("TORDEREL-Gruppen", printed);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReadonlyDialogShowsTheIdentitysGroupsWithTheVisibleAttributes(bool settingsManager)
        {
            Open("anna");
            // The false case adds a null ISettingsManager; the dialog is expected to show the same
            // headers and rows either way.
            if (!settingsManager)
            {
                host.Root.Services.Add<ISettingsManager>(null);
            }
            IEnumerable<string> shown = null;
            DcpmHost.OnIdle(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Controls.OfType<ReadonlyGroupsModalView>().Any()), dialog =>
            {
                // The dialog's grid sits three container levels down. Its headers are listed
                // first, then each row's first two cells.
                var readonlyGrid = (ExtendedGrid)dialog.Controls[0].Controls[0].Controls.OfType<IListBrowserSmartPart>().Single().PlatformGrid;
                shown = readonlyGrid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText)
                    .Concat(readonlyGrid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + " " + r.Cells[1].Value)).ToList();
                dialog.Close();
            });

            entryPoint.Execute(UIWorkItemEntryPoint.ShowGroupsReadOnlyCommand, null);

            // Sekretariat, shown on the tab, is not expected in this dialog.
            Assert.Equal(new[] { "Gruppenname", "Beschreibung", "Buchhaltung Finanz- und Lohnbuchhaltung", "Kanzleileitung Partner der Kanzlei" }, shown);
        }

        public void Dispose()
        {
            shell?.Dispose();
            host?.Dispose();
        }

        private IIamManager Iam => host.Root.Services.Get<IIamManager>(true);

        /// <summary>
        /// Opens the groups tab as the example's shell does.
        /// </summary>
        private void Open(string user)
        {
            // The user the host logs on as decides the role checks in the tests above.
            host = new DcpmHost(null, user);
            host.Root.Services.Get<IPlugInManager>(true).LoadPlugIn(null, "Torderel.Security.IamServer");
            // After the shell is built, the groups command is mapped to the work item's type name
            // so that Execute can open the tab.
            shell = new ShellForm(host.Root);
            ((ObjectProviderManager)host.Root.Services.Get<IObjectProviderManager>(true)).Register(UIWorkItemEntryPoint.TorderelGroupsCommand, "Torderel.Security.IdentityManagement.Presentation.Groups.TorderelGroupsWorkItem");
            shell.Show();
            entryPoint = host.Root.WorkItems.AddNew<UIWorkItemEntryPoint>();
            entryPoint.Run();
            entryPoint.Execute(UIWorkItemEntryPoint.TorderelGroupsCommand, null);
            var view = (TorderelGroupsView)shell.Workspace.SelectedTab.Controls[0];
            grid = (ExtendedGrid)view.Controls.OfType<IListBrowserSmartPart>().Single().PlatformGrid;
            // Rows load after Execute returns, so Pump waits until the grid has any.
            DcpmHost.Pump(() => grid.Rows.Count > 0);
        }

        private void Execute(string action)
        {
            host.Root.Services.Get<ActionManager>(true).Execute(action);
            Application.DoEvents();
        }



        /// <summary>
        /// Fills the next group dialog and presses OK.
        /// </summary>
        private static void AnswerDialog(string name, string description)
        {
            // A null argument skips its field, so an edit can change one value and keep the other.
            DcpmHost.OnIdle(() => Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<TorderelGroupView>()).FirstOrDefault(), dialog =>
            {
                if (name != null)
                {
                    dialog.Controls.Find("name", true)[0].Text = name;
                }
                if (description != null)
                {
                    dialog.Controls.Find("description", true)[0].Text = description;
                }
                ((Button)dialog.Controls.Find("OK", true)[0]).PerformClick();
            });
        }

        private IEnumerable<string> Rows()
        {
            // ToArray snapshots the rows so that later grid changes cannot alter a result already
            // taken.
            return grid.Rows.Cast<DataGridViewRow>().Select(row => string.Join(" ", new[] { "GroupName", "Description", "Source", "UserCount" }.Select(c => row.Cells[c].Value))).ToArray();
        }
    }
}
