/*
 * Exercises the rights administration on the users page: each test opens it as anna, uses Choose
 * to select a subject and one of its rights, runs a command by name through the ActionManager and
 * reads the current rights row back. EffectAfter pumps pending events after the command so the row
 * shows the change. AnswerOrdinalDialog answers the modal restriction-value dialog from an
 * Application.Idle handler installed before the command runs. Changes go to PolicyManager's
 * PolicyManagement section in memory, so they are still there when the page is opened again in the
 * same test.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework;
using Torderel.Framework.ActionModel;
using Torderel.Framework.Security.Authorization;
using Torderel.Security.AccessManagement;
using Torderel.Security.AccessManagement.PolicyAdministration;
using Torderel.Security.AccessManagement.PolicyAdministration.Presentation;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.IdentityManagement;
using Xunit;

namespace Torderel.Security.Tests.AccessManagement
{
    /// <summary>
    /// Granting, denying and removing rights, restriction values, the repair of invalid rights and the
    /// rescue program offer, through the users page's commands as the shell runs them.
    /// </summary>
    public sealed partial class PolicyAdministrationTests
    {
        [Fact]
        public void PermitDenyAndRemoveChangeTheSubjectsRightAndStayAfterReopening()
        {
            Open("anna");
            Choose("Ben Kurz", "Rechteverwaltung");

            Assert.Equal("erlaubt", EffectAfter("Rights.Permit"));
            Assert.Equal("eingeschränkt erlaubt", EffectAfter("Rights.RestrictedPermit"));
            Assert.Equal("verboten", EffectAfter("Rights.Deny"));
            // RemovePermit removes only a Right whose Effect is Permit; this one is now Deny, so
            // it stays.
            Assert.Equal("verboten", EffectAfter("Rights.RemovePermit"));
            // RemoveDeny matches and removes the Right element, leaving a non-string effect cell
            // that EffectAfter turns into "".
            Assert.Equal("", EffectAfter("Rights.RemoveDeny"));
            // Leaves a deny to be found after reopening.
            EffectAfter("Rights.Deny");

            OpenPage();
            Choose("Ben Kurz", "Rechteverwaltung");
            Assert.Equal(2, shell.Workspace.TabPages.Count);
            Assert.Equal("verboten", Selected()["Effect"]);
        }

        [Fact]
        public void RemoveAllRemovesOnlyTheRightsBelowTheResource()
        {
            Open("anna");
            Choose("Ben Kurz", "TORDEREL Arbeitsplatz");

            // RemoveAll takes the resource's Descendants, not the resource itself, so the permit
            // on TORDEREL Arbeitsplatz stays; of Ben Kurz's three rights only the deny on
            // Passwörter bearbeiten goes, and Buchführung's right is not below this resource.
            EffectAfter("Rights.RemoveAll");

            // Rows without a right carry DBNull as effect, so the string test keeps only real
            // rights.
            Assert.Equal(new[] { "TORDEREL Arbeitsplatz erlaubt", "Buchführung eingeschränkt erlaubt" },
                Rows<UserTabeViewNew>("rights").Where(r => r["Effect"] is string).Select(r => r["Resource"] + " " + r["Effect"]));
        }

        [Fact]
        public void RestrictionValuesAreAddedChangedAndDeletedAndACancelledDialogChangesNothing()
        {
            Open("anna");
            Choose("Ben Kurz", "Buchführung");

            // Ordinal.New opens with an empty values box and adds 10003 to 10001 and 10002,
            // keeping the effect.
            Assert.Equal("", AnswerOrdinalDialog("Ordinal.New", null, "10003"));
            Assert.Equal("10001, 10002, 10003", Selected()["RestrictionValues"]);
            // Ordinal.Change opens with the current values, removes them and adds 10004, and the
            // chosen effect turns the right into a deny.
            Assert.Equal("10001, 10002, 10003", AnswerOrdinalDialog("Ordinal.Change", "verboten", "10004"));
            Assert.Equal("verboten 10004", Selected()["Effect"] + " " + Selected()["RestrictionValues"]);
            // Delete clears the values but keeps the right and its deny.
            Assert.Equal("verboten", EffectAfter("Ordinal.Delete"));
            Assert.Equal("", Selected()["RestrictionValues"]);

            Choose("Ben Kurz", "Rechteverwaltung");
            // Null values press Abbrechen; the dialog had shown no values for this right.
            Assert.Equal("", AnswerOrdinalDialog("Ordinal.Change", null, null));
            EffectAfter("Ordinal.Delete");
            // After the cancelled change and the delete, Rechteverwaltung holds no right: its
            // effect cell is DBNull.
            Assert.Equal(DBNull.Value, Selected()["Effect"]);
        }

        [Theory]
        [InlineData(false, new string[0])]
        [InlineData(true, new[] { MessageIds.RightsConverterFailed })]
        public void SelectingAnInvalidRightRepairsItAndRefreshesBothPagesOrTellsItFailed(bool ofAnUnknownSubject, string[] shown)
        {
            Open("anna");
            var manager = host.Root.Services.Get<IPolicyAdministrationManager>(true);
            // Set directly through the manager, before the page selects anything.
            manager.SetRight("anna", "K0006000", Effect.Deny, false);
            if (ofAnUnknownSubject)
            {
                // "gone" is no identity or group, so RepairInvalidRight finds a right on the
                // resource whose subject is missing from the overview, returns Failure and leaves
                // InvalidRight set.
                manager.SetRight("gone", "K0006000.Belege", Effect.Permit, false);
            }

            // Selecting Belege erfassen starts the repair; DoEvents lets it and the page refreshes
            // finish.
            Choose("Anna Berger", "Belege erfassen");
            Application.DoEvents();

            Assert.Equal(shown, messages.Shown);
            // Only after a successful repair does the resource list show InvalidRight "False" and
            // the rights page show anna's new deny as Buchführung verboten.
            Assert.Equal(!ofAnUnknownSubject, Rows<ResourceTabeView>("list").Any(r => Equals(r["ResourceId"], "K0006000.Belege") && Equals(r["InvalidRight"], "False")));
            Assert.Equal(!ofAnUnknownSubject, Rows<UserTabeViewNew>("rights").Any(r => Equals(r["Resource"], "Buchführung") && Equals(r["Effect"], "verboten")));

            // Opened again, with or without an invalid right left.
            OpenPage();
            Assert.Equal(2, shell.Workspace.TabPages.Count);
        }

        [Theory]
        [InlineData("PolicyAdmin, IamAdmin", "0.9", true)]
        [InlineData("PolicyAdmin, IamAdmin", null, false)]
        [InlineData("PolicyAdmin", "0.9", false)]
        public void TheRescueProgramIsOfferedOnlyToAnIamAdminWithAnOlderEmergencyVersion(string iamRoles, string emergencyVersion, bool offered)
        {
            // Assigned in the callback passed to Open, so the assertion reads the settings taken
            // from the running host.
            var settings = default(Torderel.Security.IdentityManagement.DataContracts.IdentityManagerSettings);
            // The first lambda rewrites the IamRoles of the first User element; the second sets
            // the emergency version, null meaning the current NukoVersion.
            Open("anna", s => s.Element("Users").Elements("User").First().Element("IamRoles").Value = iamRoles, () =>
            {
                settings = ((IInternalIdentityManager)host.Root.Services.Get<IIdentityManager>(true)).Settings;
                settings.EmergencyVersion = emergencyVersion ?? NukoBase.NukoVersion;
            });

            // Offered only with IamAdmin among the roles and the older 0.9; PolicyAdmin alone or a
            // current version gets no offer.
            Assert.Equal(offered, messages.Shown.Contains(MessageIds.RescueExpired));
            // Offered: creating the rescue program records NukoVersion. Null: NukoVersion was set
            // from the start. PolicyAdmin alone: 0.9 stays.
            Assert.Equal(offered || emergencyVersion == null ? NukoBase.NukoVersion : emergencyVersion, settings.EmergencyVersion);
        }

        private string EffectAfter(string action)
        {
            host.Root.Services.Get<ActionManager>(true).Execute(action);
            Application.DoEvents();
            // as string maps the DBNull of a row without a right to "".
            return Selected()["Effect"] as string ?? "";
        }

        /// <summary>
        /// Runs the command and answers its ordinal-entry dialog with the effect (if given) and the values,
        /// or cancels it (no values); returns the values the dialog showed.
        /// </summary>
        private string AnswerOrdinalDialog(string action, string effect, string values)
        {
            string shown = null;
            // Declared before assignment so the lambda can unsubscribe itself.
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                Control dialog = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<OrdinalEntryDialog>()).FirstOrDefault();
                if (dialog != null)
                {
                    // Unsubscribing on the first idle that finds a dialog means only one dialog is
                    // answered.
                    Application.Idle -= idle;
                    // Read before the values are overwritten below.
                    shown = dialog.Controls.Find("values", true)[0].Text;
                    ((ComboBox)dialog.Controls.Find("effect", true)[0]).SelectedItem = effect ?? ((ComboBox)dialog.Controls.Find("effect", true)[0]).SelectedItem;
                    // A null effect keeps the combo box's current item; null values choose
                    // Abbrechen instead of OK.
                    dialog.Controls.Find("values", true)[0].Text = values;
                    ((Button)dialog.Controls.Find(values == null ? "Abbrechen" : "OK", true)[0]).PerformClick();
                }
            };
            // Subscribed before the command because the modal dialog keeps Execute from returning;
            // Idle fires in the dialog's own message loop.
            Application.Idle += idle;
            EffectAfter(action);
            // Stays null if no dialog appeared.
            return shown;
        }

        private DataRowView Selected()
        {
            return (DataRowView)Grid("rights").CurrentRow.DataBoundItem;
        }

        /// <summary>
        /// Selects the subject in the users page's list and its right on the resource.
        /// </summary>
        private void Choose(string subject, string resource)
        {
            // The subject goes first so the rights grid lists that subject's rights.
            Pick(Grid("list"), row => Equals(row["Displayname"], subject));
            Pick(Grid("rights"), row => Equals(row["Resource"], resource));
        }

        private static void Pick(DataGridView grid, Func<DataRowView, bool> match)
        {
            // First throws when no row matches; making its first cell current selects the row, and
            // DoEvents lets the selection handlers run.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => match((DataRowView)r.DataBoundItem)).Cells[0];
            Application.DoEvents();
        }

        private DataGridView Grid(string name)
        {
            // The name is searched at any depth inside the users page view.
            return (DataGridView)View<UserTabeViewNew>().Controls.Find(name, true)[0];
        }
    }
}
