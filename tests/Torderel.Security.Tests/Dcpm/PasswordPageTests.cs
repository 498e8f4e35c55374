/*
 * Drives the passwords page through a shown ShellForm on SqlServerReplacement. Open stores the
 * given entries through the plug-in's IPasswordEntryManager service, runs the entry point and
 * executes the list command, then pumps until the grid holds one row per entry. Commands run
 * through the ActionManager. AnswerDialog hooks Application.Idle before a command runs, so it can
 * fill and confirm the modal dialog once that dialog appears. Whether the page is offered is
 * checked in separate AppDomains through Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.Framework.ActionModel;
using Torderel.Framework.Host;
using Torderel.Framework.Messages;
using Torderel.Framework.Shell;
using Torderel.Framework.Windows.Controls;
using Torderel.Security.Dcpm;
using Torderel.Security.Dcpm.DapEntryPlugIn;
using Torderel.Security.Dcpm.Presentation;
using Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement;
using Xunit;

namespace Torderel.Security.Tests.Dcpm
{
    /// <summary>
    /// The passwords page as the example's shell opens it: prerequisites, entry point, page, commands
    /// and dialog, on the SQL Server replacement; messages are answered Yes by a test double.
    /// </summary>
    public sealed class PasswordPageTests : IDisposable
    {
        private const string Table = "[TORDEREL].[u_iam_rz_passwords]";
        private readonly SqlServerReplacement server = new SqlServerReplacement();
        private readonly Messages messages = new Messages();
        /// <summary>
        /// Replaced by Open in each test and disposed by Dispose.
        /// </summary>
        private DcpmHost host;
        private ShellForm shell;
        /// <summary>
        /// Set by Open to the page's single ExtendedGrid, which Rows and the pump conditions read.
        /// </summary>
        private ExtendedGrid grid;

        /// <summary>
        /// Rows: anna online is offered; anna offline is not; ben online is not.
        /// </summary>
        [Theory]
        [InlineData("anna", false, true)]
        [InlineData("anna", true, false)]
        [InlineData("ben", false, false)]
        public void PageIsOfferedOnlyWithTheRightAndOnline(string user, bool offline, bool offered)
        {
            // The plug-in asks for the right once a program run: each user's run gets a domain of its own.
            AppDomain domain = AppDomain.CreateDomain(user, null, AppDomain.CurrentDomain.SetupInformation);
            // finally unloads the domain even when the assertion fails.
            try
            {
                // Start derives from MarshalByRefObject, so Offered runs inside the new domain and
                // returns only the bool.
                var start = (Start)domain.CreateInstanceAndUnwrap(typeof(Start).Assembly.FullName, typeof(Start).FullName);
                Assert.Equal(offered, start.Offered(user, offline));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void NewEntryIsValidatedStoredAndShown()
        {
            Open();
            // The answer is hooked before File.New runs; a refused entry keeps the dialog open,
            // and AnswerDialog then cancels it.
            AnswerDialog("-1234", "ABC1234", "Erster");
            Execute("File.New");
            Assert.Equal("Torderel.Security.Dcpm.Validation.ConsultantNumberInvalidCharacters", messages.Shown.Last());
            AnswerDialog("4321", "-123456", "Erster");
            Execute("File.New");
            Assert.Equal("Torderel.Security.Dcpm.Validation.PasswordInvalidCharacters", messages.Shown.Last());
            // Both refused inputs left the table empty.
            Assert.Equal(0, RowCount());

            AnswerDialog("1234", "ABC1234", "Erster");
            Execute("File.New");
            // Reusing number 1234 must be refused; the null comment leaves that field as the
            // dialog shows it.
            AnswerDialog("1234", "XYZ9876", null);
            Execute("File.New");

            Assert.Equal("Torderel.Security.Dcpm.Validation.ConsultantNumberAlreadyExists", messages.Shown.Last());
            Assert.Equal(new[] { "1234 ABC1234 Erster" }, Rows());
            Assert.Equal(1, RowCount());
        }

        [Fact]
        public void SelectedEntryIsEditedInTheDialogAndDroppedWhenGone()
        {
            var view = Open(new PasswordEntry(1234, "ABC1234", "Erster"));
            // Editing is unavailable until an entry is selected.
            Assert.False(Actions.GetStatus("Edit.EditEntry").Executable);
            // Selects 1234 through the view's own handler, as the grid would.
            view.OnSelectConsultantNumber(this, new Torderel.Framework.EventModel.DataEventArgs<int>(1234));
            Assert.True(Actions.GetStatus("Edit.EditEntry").Executable);
            string shown = null;
            // A null number leaves the field untouched; inspect reads the number and modified
            // fields before the new values are typed.
            AnswerDialog(null, "NEU0000", "Zweiter", dialog => shown = Text(dialog, "consultantNumber") + " " + Text(dialog, "modified"));

            Execute("Edit.EditEntry");

            // Expects the number, then a dd.MM.yyyy HH:mm:ss timestamp, then the modifying user's
            // display name.
            Assert.Matches(@"^1234 \d\d\.\d\d\.\d{4} \d\d:\d\d:\d\d Anna Berger$", shown);
            Assert.Equal(new[] { "1234 NEU0000 Zweiter" }, Rows());
            Assert.Equal("NEU0000", Manager.ReadPasswordEntry(1234).PasswordEntry.ConsultantNumberPassword);

            // inspect empties the table before OK, so the save finds no entry.
            AnswerDialog(null, "NEU0001", null, dialog => server.Execute("DELETE FROM " + Table));
            Execute("Edit.EditEntry");
            // Waits until the page has dropped the vanished row.
            DcpmHost.Pump(() => grid.Rows.Count == 0);

            Assert.Equal("Torderel.Security.Dcpm.EntryDeleted", messages.Shown.Last());
            Assert.Empty(Rows());
        }

        [Fact]
        public void SelectedEntryIsDeletedAfterTheQuestion()
        {
            var view = Open(new PasswordEntry(1234, "ABC1234", "Erster"), new PasswordEntry(5678, "XYZ9876", null));
            Assert.False(Actions.GetStatus("Edit.Delete").Executable);
            view.OnSelectConsultantNumber(this, new Torderel.Framework.EventModel.DataEventArgs<int>(1234));

            Execute("Edit.Delete");

            // The Messages double answers Yes, so the question is the only message and the
            // deletion goes ahead.
            Assert.Equal("Torderel.Security.Dcpm.DeletePasswordEntryQuestion", messages.Shown.Single());
            // A null comment shows as empty, which leaves the trailing space.
            Assert.Equal(new[] { "5678 XYZ9876 " }, Rows());
            Assert.Equal(1, RowCount());
        }

        [Fact]
        public void PageListsTheStoredEntriesAndReloadsThemOnRefresh()
        {
            var view = Open(new PasswordEntry(1234, "ABC1234", "Erster"), new PasswordEntry(5678, "XYZ9876", null));
            view.SettingsManager = null;
            Assert.Equal(new[] { "1234 ABC1234 Erster", "5678 XYZ9876 " }, Rows());
            Assert.Equal("Anna Berger", grid.Rows[0].Cells["ModifiedUsername"].Value);
            // Deletes behind the page's back, so the grid keeps both rows until it is refreshed.
            server.Execute("DELETE FROM " + Table + " WHERE [consultantId] = @id", "@id", 1234);

            Execute("View.Refresh");
            DcpmHost.Pump(() => grid.Rows.Count == 1);

            Assert.Equal(new[] { "5678 XYZ9876 " }, Rows());
            host.Dispose();
        }

        [Fact]
        public void PrintPrintsTheGrid()
        {
            Open(new PasswordEntry(1234, "ABC1234", "Erster"));
            string printed = null;
            // The handler is hooked before the click; it reads the document name once the preview
            // opens, then closes the preview.
            DcpmHost.OnIdle(() => Application.OpenForms.OfType<PrintPreviewDialog>().FirstOrDefault(), preview =>
            {
                printed = preview.Document.DocumentName;
                preview.Close();
            });
            ToolStripItem command = shell.Controls.OfType<ToolStrip>().First().Items["File.PrintGrid"];

            command.PerformClick();
            Application.DoEvents();

            Assert.Equal("Liste drucken", command.Text);
            // The printed document is named after the page.
            Assert.Equal("Rechenzentrums-Passwörter", printed);
        }

        public void Dispose()
        {
            shell?.Dispose();
            host?.Dispose();
            server.Dispose();
        }

        private ActionManager Actions => host.Root.Services.Get<ActionManager>(true);

        private IPasswordEntryManager Manager => host.Root.Services.Get<IPasswordEntryManager>(true);

        /// <summary>
        /// Opens the page as the shell does, after storing the entries through the plug-in's service.
        /// </summary>
        private PasswordListView Open(params PasswordEntry[] entries)
        {
            // Uses the default user, anna, online.
            host = new DcpmHost(server);
            host.Root.Services.Add<IMessageManager>(messages);
            shell = new ShellForm(host.Root);
            ((ObjectProviderManager)host.Root.Services.Get<IObjectProviderManager>(true)).Register("Torderel.Security.Dcpm.ContentPage", "Torderel.Security.Dcpm.Workflow.MainWorkItem");
            shell.Show();
            var entryPoint = host.Root.WorkItems.AddNew<UIWorkItemEntryPoint>();
            // The entries are created after Run, through the service that the plug-in provides.
            entryPoint.Run();
            foreach (PasswordEntry entry in entries)
            {
                Manager.CreatePasswordEntry(entry);
            }
            entryPoint.Execute("Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordList", null);
            var view = (PasswordListView)shell.Workspace.SelectedTab.Controls[0];
            grid = view.Controls.OfType<ExtendedGrid>().Single();
            // Returns once one row per entry is bound, or after the pump's five seconds.
            DcpmHost.Pump(() => grid.Rows.Count == entries.Length);
            return view;
        }

        private void Execute(string action)
        {
            Actions.Execute(action);
            // Lets the UI handle what the action queued before the test checks results.
            Application.DoEvents();
        }

        /// <summary>
        /// Fills the next password dialog and presses OK; one that stays open after a refused entry is cancelled.
        /// </summary>
        private static void AnswerDialog(string number, string password, string comment, Action<Control> inspect = null)
        {
            // Finds the dialog control inside any open form; the idle handler unhooks itself once
            // the dialog is found.
            DcpmHost.OnIdle(() => Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<ConsultantNumberPasswordDialog>()).FirstOrDefault(), dialog =>
            {
                inspect?.Invoke(dialog);
                Set(dialog, "consultantNumber", number);
                Set(dialog, "password", password);
                Set(dialog, "comment", comment);
                ((Button)dialog.Controls.Find("OK", true)[0]).PerformClick();
                // Still visible after OK means the entry was refused; Cancel closes it so the
                // command can return.
                if (dialog.FindForm()?.Visible == true)
                {
                    ((Button)dialog.Controls.Find("Abbrechen", true)[0]).PerformClick();
                }
            });
        }

        private static void Set(Control dialog, string field, string text)
        {
            // null means keep the field's current text.
            if (text != null)
            {
                dialog.Controls.Find(field, true)[0].Text = text;
            }
        }

        private static string Text(Control dialog, string field)
        {
            return dialog.Controls.Find(field, true)[0].Text;
        }

        private IEnumerable<string> Rows()
        {
            // Joins number, password and comment with spaces; a null comment yields a trailing
            // space.
            return grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells["ConsultantNumber"].Value + " " + row.Cells["ConsultantNumberPassword"].Value + " " + row.Cells["Comment"].Value).ToArray();
        }

        private int RowCount()
        {
            return Convert.ToInt32(server.Execute("SELECT COUNT(*) FROM " + Table));
        }

        /// <summary>
        /// The example's start of the passwords function, in the domain it is made in: is it offered?
        /// </summary>
        private sealed class Start : MarshalByRefObject
        {
            public bool Offered(string user, bool offline)
            {
                // The shell is disposed before the host, on leaving the nested usings.
                using (DcpmHost host = new DcpmHost(null, user, offline))
                using (ShellForm shell = new ShellForm(host.Root))
                {
                    var prerequisites = host.Root.Items.AddNew<PrerequisitesEntryPoint>().GetPrerequisites();
                    // The function is enabled only when the prerequisites for this user and mode
                    // hold.
                    return shell.AddFunction("Passwörter", "Torderel.Security.Dcpm.ContentPage", prerequisites, () => { }).Enabled;
                }
            }
        }
    }
}
