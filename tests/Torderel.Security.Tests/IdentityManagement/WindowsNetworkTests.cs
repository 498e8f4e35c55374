/*
 * Tests the Windows-network plug-in's identity editor and options page against a SlapdDirectory
 * started for each test. The DcpmHost's directory server and the Windows-network provider endpoint
 * both point at that directory. Start must come first: it creates the directory with extra LDIF
 * entries, the host logged on as a user, a Messages collector and any settings changes, then runs
 * the entry point. Each test arms a DcpmHost.OnIdle callback that finds the opened editor or
 * options view, fills fields and clicks buttons. It then executes the command that opens the view
 * and checks the stored account, the settings or the recorded messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework.Messages;
using Torderel.Framework.MicroParts.ItemSelector;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Presentation;
using Torderel.Security.IdentityManagement.Presentation.GuiPlugins.WinNetz;
using Torderel.Security.Tests.Dcpm;
using Torderel.Security.Tests.WindowsIdentityProvider;
using Xunit;

namespace Torderel.Security.Tests.IdentityManagement
{
    /// <summary>
    /// The Windows-network plug-in in the identity editor and the options page, run from the identity
    /// management's start as the example's shell runs them, on the IAM server stand-in and a directory
    /// replacement of their own.
    /// </summary>
    public sealed class WindowsNetworkTests : IDisposable
    {
        private SlapdDirectory directory;
        private DcpmHost host;
        private UIWorkItemEntryPoint entryPoint;
        /// <summary>
        /// Registered as the message manager in Start; its Shown list collects the message ids the
        /// refusal tests compare.
        /// </summary>
        private readonly Messages messages = new Messages();

        /// <summary>
        /// An explicit additional container wins. Otherwise DATEVOU is preferred over KanzleiOU,
        /// and without either the account lands in cn=Users.
        /// </summary>
        [Theory]
        [InlineData("OU=Neu,DC=example,DC=com", "DATEVOU", "OU=Neu,DC=example,DC=com")]
        [InlineData("", "KanzleiOU DATEVOU", "cn=DATEVOU,dc=example,dc=com")]
        [InlineData("", "KanzleiOU", "cn=KanzleiOU,dc=example,dc=com")]
        [InlineData("", "", "cn=Users,dc=example,dc=com")]
        public void NewAccountGetsTheLogOnNameTheContainerTheUniversalGroupAndAPasswordChange(string additionalContainer, string containers, string container)
        {
            // Each space-separated name becomes one LDIF container entry under dc=example,dc=com:
            // KanzleiOU DATEVOU gives two entries, an empty string none.
            Start("anna", settings => settings.AdditionalParentContainer = additionalContainer,
                string.Concat(containers.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(name => "\ndn: cn=" + name + ",dc=example,dc=com\nobjectClass: container\ncn: " + name + "\n")));
            // Only the logon name is typed; container, groups and password flag must come from the
            // defaults and settings.
            DcpmHost.OnIdle(() => Open<IdentityEditorView>(), editor =>
            {
                Enter(new[] { editor.Controls.Find("logOnName", true)[0] }, "bkurz");
                Click(editor, "OK");
            });

            // The new account is for ben, while anna is the one logged on.
            entryPoint.Execute(UIWorkItemEntryPoint.WindowsNetworkIdentityCommand, new object[] { "ben" });

            var account = Iam.GetBaseIdentities(Provider).Single(a => a.LinkedTo == "ben");
            // Staff is expected as the universal group to add, and both the password change flag
            // and the identity state are expected to be true.
            Assert.Equal(new object[] { "bkurz", container, "Staff", true, true }, new object[] { account.GetStringValue("logonname"), account.GetStringValue("container"), account.GetStringValue("groupsToAdd"), account.GetBooleanValue("userMustChangePassword"), account.IamIdentityState });
        }

        [Fact]
        public void NewAccountIsRefusedWhileTheDirectoryIsReadOnly()
        {
            // No editor is armed: with the directory read-only, the command is expected to show
            // NewAccountRefused and create nothing for ben.
            Start("anna", settings => settings.AdReadOnly = true);

            entryPoint.Execute(UIWorkItemEntryPoint.WindowsNetworkIdentityCommand, new object[] { "ben" });

            Assert.Equal(new[] { "Torderel.Security.IdentityManagement.NewAccountRefused" }, messages.Shown);
            Assert.DoesNotContain(Iam.GetBaseIdentities(Provider), a => a.LinkedTo == "ben");
        }

        [Theory]
        [InlineData("anna", typeof(ItemSelectorHorizontalGridSmartPart), "OK")]
        [InlineData("ben", typeof(ReadonlyGroupsModalView), "okBtn")]
        public void GroupsTabIsASelectorForAnIdentityAdminAndReadOnlyOtherwiseAndItsOkSavesTheEditor(string user, Type shown, string ok)
        {
            // Adds a Printers group to the directory; it is not expected among the listed groups.
            Start(user, moreEntries: "\ndn: cn=Printers,cn=Users,dc=example,dc=com\nobjectClass: group\nobjectClass: extensibleObject\ncn: Printers\nsAMAccountName: Printers\nobjectCategory: group\n");
            Control groups = null;
            IEnumerable<string> rows = null;
            DcpmHost.OnIdle(() => Open<IdentityEditorView>(), editor =>
            {
                // The container is typed before the groups tab is shown, and the final OK must
                // store it.
                Enter(new[] { editor.Controls.Find("container", true)[0] }, "CN=Archive,OU=Staff,DC=example,DC=com");
                groups = ShowGroups(editor).Controls[0];
                var grids = Descendants(groups).OfType<DataGridView>().ToList();
                // The selector holds the assigned groups in a grid named target. The read-only
                // view has no such grid, so its first grid is read. Sorting removes any dependence
                // on row order.
                rows = Rows(grids.FirstOrDefault(grid => grid.Name == "target") ?? grids.First()).OrderBy(row => row);
                Click(editor, ok);
            });

            entryPoint.Execute(UIWorkItemEntryPoint.WindowsNetworkIdentityCommand, new object[] { "anna" });

            Assert.IsType(shown, groups);
            Assert.Equal(new[] { "Accounting", "Staff" }, rows);
            Assert.Equal("CN=Archive,OU=Staff,DC=example,DC=com", Stored("container"));
        }

        [Fact]
        public void OkRefusesAnAccountWithoutTheUniversalGroupAndSavesTheMovedGroups()
        {
            Start("anna");
            string refused = null;
            DcpmHost.OnIdle(() => Open<IdentityEditorView>(), editor =>
            {
                // Removing Staff, the universal group, makes the first OK refuse, so the stored
                // groups still read Staff:Accounting. Putting Staff back and removing Accounting
                // lets the second OK save Staff alone.
                ShowGroups(editor);
                Move(editor, "target", "Staff", "remove");
                Click(editor, "OK");
                refused = Stored("groups");
                Move(editor, "source", "Staff", "add");
                Move(editor, "target", "Accounting", "remove");
                Click(editor, "OK");
            });

            // A null argument is used here while Stored reads anna's account, the logged-on
            // user's.
            entryPoint.Execute(UIWorkItemEntryPoint.WindowsNetworkIdentityCommand, null);

            // Exactly one message, so only the first OK was refused.
            Assert.Equal(new[] { "Torderel.Security.IdentityManagement.UniversalGroupNotAssigned" }, messages.Shown);
            Assert.Equal(new[] { "Staff:Accounting", "Staff" }, new[] { refused, Stored("groups") });
        }

        /// <summary>
        /// The expected names follow the control order; labels are not counted.
        /// </summary>
        [Theory]
        [InlineData("anna", "ParentContainer LdapFilter UniversalGroupName MultiDomainEnvironment AutomaticTorderelUserCreationAllowed NukoSync AdReadOnly NewWindowsProvider MoreThanOneEoDatapath AreServiceFunctionsActivated CascadingBaseIdentityDelete CascadingBaseIdentityUpdate")]
        [InlineData("ben", "CascadingBaseIdentityDelete CascadingBaseIdentityUpdate")]
        public void OptionsPageShowsTheFieldsOfTheUsersRoles(string user, string fields)
        {
            Start(user);
            IEnumerable<string> shown = null;
            DcpmHost.OnIdle(() => Open<OptionsView>(), view =>
            {
                // Names of the non-label controls in the page's first container, in order; Cancel
                // then closes without saving.
                shown = view.Controls[0].Controls.Cast<Control>().Where(c => !(c is Label)).Select(c => c.Name).ToList();
                Click(view, "Cancel");
            });

            entryPoint.Execute(UIWorkItemEntryPoint.OptionsCommand, null);

            Assert.Equal(fields.Split(' '), shown);
        }

        [Fact]
        public void OptionsRefuseAContainerWithoutEqualsAnUnknownGroupAndABadFilterAndSaveValidOnes()
        {
            Start("anna");
            string[] errors = null;
            DcpmHost.OnIdle(() => Open<OptionsView>(), view =>
            {
                var fields = new[] { "ParentContainer", "UniversalGroupName", "LdapFilter" }.Select(name => view.Controls.Find(name, true)[0]).ToList();
                // Each value is invalid for its field: a container without an equals sign, a group
                // missing from the directory and a filter without parentheses.
                Enter(fields, "Users", "Unbekannt", "department=Kanzlei");
                Click(view, "OK");
                // Errors are read from the view's error provider after the refused OK, one per
                // field.
                errors = fields.Select(view.errors.GetError).ToArray();
                // The valid values replace the invalid ones, and the second OK is expected to save
                // them to the identity manager's settings.
                Enter(fields, "cn=Users,dc=example,dc=com", "Accounting", "(department=Kanzlei)(l=Berlin)");
                Click(view, "OK");
            });

            entryPoint.Execute(UIWorkItemEntryPoint.OptionsCommand, null);

            Assert.Equal(new[] { "Der Eintrag ist ungültig oder im Active Directory nicht vorhanden.", "Die Gruppe ist im Active Directory nicht vorhanden.", "Der Eintrag ist ungültig oder im Active Directory nicht vorhanden." }, errors);
            var settings = ((IInternalIdentityManager)host.Root.Services.Get<IIdentityManager>(true)).Settings;
            Assert.Equal(new[] { "cn=Users,dc=example,dc=com", "Accounting", "(department=Kanzlei)(l=Berlin)" }, new[] { settings.AdditionalParentContainer, settings.UniversalGroupName, settings.LdapFilter });
        }

        public void Dispose()
        {
            // The host is disposed before the directory it was connected to.
            host?.Dispose();
            directory?.Dispose();
        }

        private IIamManager Iam => host.Root.Services.Get<IIamManager>(true);

        /// <summary>
        /// Exactly one provider of type WINDOWSNETWORK must be registered.
        /// </summary>
        private IdentityProviderInfo Provider => Iam.ProviderInfos.Single(p => p.ProviderIdentifier.ProviderType == ProviderType.WINDOWSNETWORK);

        /// <summary>
        /// Starts a directory with the more entries and the host as the example does, logged on as the user,
        /// the Windows-network provider pointed at that directory, with the settings changed.
        /// </summary>
        private void Start(string user, Action<IdentityManagerSettings> changeSettings = null, string moreEntries = "")
        {
            directory = new SlapdDirectory(moreEntries);
            // The host's settings edit writes the directory's domain into Directory/Server.
            host = new DcpmHost(null, user, edit: settings => settings.Element("Directory").Element("Server").Value = directory.Credential.Domain);
            host.Root.Services.Get<IPlugInManager>(true).LoadPlugIn(null, "Torderel.Security.IamServer");
            host.Root.Services.Add<IMessageManager>(messages);
            // Points the provider's LDAP endpoint at the same directory once the plug-in is
            // loaded.
            Provider.ProviderIdentifier.ProviderEndpoint = "LDAP://" + directory.Credential.Domain;
            // Settings change before the entry point runs, so the commands it executes see them.
            changeSettings?.Invoke(((IInternalIdentityManager)host.Root.Services.Get<IIdentityManager>(true)).Settings);
            entryPoint = host.Root.WorkItems.AddNew<UIWorkItemEntryPoint>();
            entryPoint.Run();
        }

        private static T Open<T>()
            where T : Control
        {
            // Returns null while no open form holds a T, which lets it serve as an OnIdle probe.
            return Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<T>()).FirstOrDefault();
        }

        /// <summary>
        /// Switches to the groups tab and waits for it to set itself up; its deck workspace.
        /// </summary>
        private static Control ShowGroups(Control editor)
        {
            ((TabControl)editor.Controls.Find("tabs", true)[0]).SelectedIndex = 1;
            // Index 1 is taken as the groups tab. Its deck fills later, so Pump waits until the
            // deck has a control.
            var deck = editor.Controls.Find("winNetzTabPageGroupDeckWorkspace", true)[0];
            DcpmHost.Pump(() => deck.Controls.Count > 0);
            return deck;
        }

        private string Stored(string attribute)
        {
            // Always reads anna's account, whoever is logged on.
            return Iam.GetBaseIdentities(Provider).Single(a => a.LinkedTo == "anna").GetStringValue(attribute);
        }

        /// <summary>
        /// Selects the group in the list and presses the button that moves it.
        /// </summary>
        private static void Move(Control editor, string list, string group, string button)
        {
            var grid = (DataGridView)editor.Controls.Find(list, true)[0];
            // Every row is set, so exactly the rows whose first cell equals the group end up
            // selected.
            grid.Rows.Cast<DataGridViewRow>().ToList().ForEach(row => row.Selected = (string)row.Cells[0].Value == group);
            Click(editor, button);
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            // Yields each child before its own descendants, depth first and to any depth.
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
        }

        private static IEnumerable<string> Rows(DataGridView grid)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[0].Value).ToList();
        }

        private static void Enter(IList<Control> fields, params string[] texts)
        {
            // Loops over the texts, so fields beyond the given texts keep their values.
            for (int i = 0; i < texts.Length; i++)
            {
                fields[i].Text = texts[i];
            }
        }

        private static void Click(Control root, string button)
        {
            ((Button)root.Controls.Find(button, true)[0]).PerformClick();
            // DoEvents lets the click's effects, such as errors or a closing form, be processed
            // before returning.
            Application.DoEvents();
        }


    }
}
