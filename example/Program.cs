/*
 * The start: does the host's part and no more. It starts the framework's App and the replacement
 * servers its settings point at, joins the product's plug-ins (their prerequisites, entry points and
 * pages) and shows the shell window, from which their pages are opened.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.Framework;
using Torderel.Framework.ConfigurationModel;
using Torderel.Framework.Host;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.Shell;
using Torderel.Framework.WorkItemModel;
using Torderel.ProDiag.PlugInInterfaces;
using Torderel.Security.DiagnoseIAM.Workflow;
using Torderel.Security.Iam;
using Torderel.Security.IAM.DiagnosePlugin.Globals;
using Torderel.Security.IdentityManagement.ClientInterfaces.ViewStateExchanger;
using Am = Torderel.Security.AccessManagement.PolicyAdministration.DapEntryPlugIn;
using Dcpm = Torderel.Security.Dcpm.DapEntryPlugIn;
using Idm = Torderel.Security.IdentityManagement.Presentation;

namespace Security.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var app = new App();
            // BeginRun and EndRun bracket the whole session. EndRun runs only when Application.Run
            // returns after the shell window closes.
            app.BeginRun();
            var root = app.RootWorkItem;
            // StartServers needs the root work item's configuration service already in place,
            // because it reads the IamDatabase setting from it.
            StartServers(root);
            var plugIns = root.Services.Get<IPlugInManager>(true);
            plugIns.LoadPlugIn(null, "Torderel.Security.IamServer");
            plugIns.LoadPlugIn(null, "Torderel.Security.Registration.Implementation");
            var shell = new ShellForm(root);
            // The cast to the concrete ObjectProviderManager throws InvalidCastException if the
            // service is another implementation of IObjectProviderManager.
            var objectProviders = (ObjectProviderManager)root.Services.Get<IObjectProviderManager>(true);
            objectProviders.Register("Torderel.Security.Dcpm.ContentPage", "Torderel.Security.Dcpm.Workflow.MainWorkItem");
            // The prerequisites are computed now, at start, by a new PrerequisitesEntryPoint item.
            // The lambda runs only when the function is chosen, and it creates the Dcpm entry
            // point on first use.
            shell.AddFunction("Rechenzentrums-Passwörter", "Torderel.Security.Dcpm.ContentPage",
                root.Items.AddNew<Dcpm.PrerequisitesEntryPoint>().GetPrerequisites(),
                () => EntryPoint<Dcpm.UIWorkItemEntryPoint>(root).Execute("Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordList", null));
            // Each identity-management function goes to the same Idm entry point, which EntryPoint
            // shares by its key; the functions differ only in the command they execute.
            objectProviders.Register(Idm.UIWorkItemEntryPoint.TorderelGroupsCommand, "Torderel.Security.IdentityManagement.Presentation.Groups.TorderelGroupsWorkItem");
            shell.AddFunction("TORDEREL-Gruppen", () => EntryPoint<Idm.UIWorkItemEntryPoint>(root).Execute(Idm.UIWorkItemEntryPoint.TorderelGroupsCommand, null));
            shell.AddFunction("Meine TORDEREL-Gruppen", () => EntryPoint<Idm.UIWorkItemEntryPoint>(root).Execute(Idm.UIWorkItemEntryPoint.ShowGroupsReadOnlyCommand, null));
            shell.AddFunction("Windows-Netzwerkkonto", () => EntryPoint<Idm.UIWorkItemEntryPoint>(root).Execute(Idm.UIWorkItemEntryPoint.WindowsNetworkIdentityCommand, null));
            shell.AddFunction("Optionen der Identitätsverwaltung", () => EntryPoint<Idm.UIWorkItemEntryPoint>(root).Execute(Idm.UIWorkItemEntryPoint.OptionsCommand, null));
            // These commands are mapped to their work item ids before the functions that execute
            // them are added.
            objectProviders.Register(Idm.UIWorkItemEntryPoint.TorderelIdentitiesCommand, Idm.IdentityLists.TorderelIdentitiesWorkItem.Id);
            objectProviders.Register(Idm.UIWorkItemEntryPoint.BaseIdentitiesCommand, Idm.IdentityLists.ProviderBaseIdentitiesWorkItem.Id);
            objectProviders.Register(Idm.UIWorkItemEntryPoint.DataCenterBaseIdentitiesCommand, Idm.IdentityLists.DataCenterBaseIdentitiesWorkItem.Id);
            objectProviders.Register(Idm.UIWorkItemEntryPoint.AdminProtocolCommand, Idm.IdentityLists.AdminProtocolWorkItem.Id);
            shell.AddFunction("TORDEREL-Identitäten", () => EntryPoint<Idm.UIWorkItemEntryPoint>(root).Execute(Idm.UIWorkItemEntryPoint.TorderelIdentitiesCommand, null));
            shell.AddFunction("Basis-Identitäten", () => EntryPoint<Idm.UIWorkItemEntryPoint>(root).Execute(Idm.UIWorkItemEntryPoint.BaseIdentitiesCommand, null));
            shell.AddFunction("RZ-Benutzer", () => EntryPoint<Idm.UIWorkItemEntryPoint>(root).Execute(Idm.UIWorkItemEntryPoint.DataCenterBaseIdentitiesCommand, null));
            shell.AddFunction("Administrationsprotokoll", () => EntryPoint<Idm.UIWorkItemEntryPoint>(root).Execute(Idm.UIWorkItemEntryPoint.AdminProtocolCommand, null));
            // The exchanger is added before the shell runs. The functions' lambdas run only after
            // Application.Run shows the shell, so the exchanger is present for all of them.
            root.Services.Add<ISelectedIdentifiersExchanger>(new SelectedIdentifiersExchanger());
            objectProviders.Register("Torderel.Security.AccessManagement.PolicyAdministration.ContentPage", "Torderel.Security.AccessManagement.PolicyAdministration.Workflow.MainWorkItem");
            shell.AddFunction("Rechteverwaltung", "Torderel.Security.AccessManagement.PolicyAdministration.ContentPage",
                root.Items.AddNew<Am.PrerequisitesEntryPoint>().GetPrerequisites(),
                () => EntryPoint<Am.UIWorkItemEntryPoint>(root).Execute("Torderel.Security.AccessManagement.PolicyAdministration.ContentPage", null));
            root.Services.Get<QuickInfoManager>(true).Register("TorderelRole", "Torderel.Security.AccessManagement.PolicyAdministration.Workflow.RoleDetailsWorkItem");
            shell.AddFunction("Rollendetails", () => EntryPoint<Am.UIWorkItemEntryPoint>(root).Execute("Torderel.Security.AccessManagement.PolicyAdministration.PolicyQuickInfoPage", null));
            // The quick info and the context link are both registered under the object type
            // TorderelRole. The link names a validator type and opens the same quick info page as
            // the Rollendetails function.
            root.Services.Get<ContextLinkManager>(true).Register("TorderelRole", "Historie der Rolle", "Torderel.Security.AccessManagement.PolicyAdministration.PolicyQuickInfoPage",
                "Torderel.Security.AccessManagement.PolicyAdministration.Workflow.ContextLinksValidators.HistoryTorderelRoleContextLinksValidator",
                () => EntryPoint<Am.UIWorkItemEntryPoint>(root).Execute("Torderel.Security.AccessManagement.PolicyAdministration.PolicyQuickInfoPage", null));
            // DiagnoseToolPage is called on every choice, but it reuses the work item stored under
            // its key, so only the first choice creates it.
            shell.AddFunction("IAM-Diagnose", () => DiagnoseToolPage(app).ActivateEntryPoint());
            // The shell owns the message box, which shows the text that LocalWorking builds.
            shell.AddFunction("Lokales Arbeiten einrichten", () => MessageBox.Show(shell, LocalWorking(), "Lokales Arbeiten einrichten"));
            // This blocks on the message loop until the shell window is closed.
            Application.Run(shell);
            app.EndRun();
        }

        /// <summary>
        /// The SQL Server replacement on the port of the settings' IAM database, with its data in iam.db.
        /// </summary>
        private static void StartServers(WorkItem root)
        {
            // The data source must have the form host,port: for (local),14330 the split gives port
            // 14330. Without a comma, index 1 throws IndexOutOfRangeException, and a non-numeric
            // port makes int.Parse throw FormatException.
            var dataSource = new SqlConnectionStringBuilder(root.Services.Get<IConfigurationManager>(true).GetSetting("IamDatabase")).DataSource;
            // The script path is resolved under the application's base directory, so it does not
            // depend on the current working directory.
            Torderel.SqlServer.Program.Start(int.Parse(dataSource.Split(',')[1]), "iam.db",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "u_iam_rz_passwords.sql"));
        }

        /// <summary>
        /// The IAM connector's part (its caller, the offline tool, is absent): its services and the IAM
        /// data directories of all servers, of which the first is stored as this computer's.
        /// </summary>
        private static string LocalWorking()
        {
            // Cleanup in the finally runs even when reading or storing the directories throws.
            var connector = new Connector();
            try
            {
                var directories = connector.ConfigDbManager.GetAvailableDataDirectoriesForIam().ToList();
                // First throws InvalidOperationException when no directory is available; then
                // nothing is stored and LocalWorking throws.
                connector.ConfigDbManager.SetDataDirectoryForIam(directories.First());
                // With an authorization manager and directories A and B, the text reads
                // Rechteverwaltung: geladen, then A and B on their own lines, then Gespeichert: A.
                return "Rechteverwaltung: " + (connector.AuthorizationManager != null ? "geladen" : "nicht installiert")
                    + "\nIAM-Datenverzeichnisse:\n" + string.Join("\n", directories) + "\nGespeichert: " + directories.First();
            }
            finally
            {
                connector.Cleanup();
            }
        }

        /// <summary>
        /// A plug-in's user-interface entry point, run once when its function is first used.
        /// </summary>
        private static T EntryPoint<T>(WorkItem root)
            where T : WorkItem
        {
            // The work item is keyed by T's full type name, so each T has at most one entry point,
            // and Run is called only by the call that creates it.
            var entryPoint = root.WorkItems.Get<T>(typeof(T).FullName);
            if (entryPoint == null)
            {
                entryPoint = root.WorkItems.AddNew<T>(typeof(T).FullName);
                entryPoint.Run();
            }
            return entryPoint;
        }

        /// <summary>
        /// The diagnose host's part: one tool page entry per root work item, as the entry is a singleton.
        /// </summary>
        private static IToolPageEntry DiagnoseToolPage(App app)
        {
            // When Get finds nothing under the key, the cast keeps null and the ?? creates a
            // DiagnoseWorkItem, so one is created only on first use.
            var entry = (IToolPageEntry)app.RootWorkItem.WorkItems.Get(EntryPointKeys.DiagnoseIAMWorkItem)
                ?? app.RootWorkItem.WorkItems.AddNew<DiagnoseWorkItem>(EntryPointKeys.DiagnoseIAMWorkItem);
            // The workspace is set again on every call, also for a reused entry, so the page is
            // placed in the shell's content workspace each time.
            entry.SetWorkspace(ShellForm.ContentWorkspaceKey);
            return entry;
        }
    }
}
