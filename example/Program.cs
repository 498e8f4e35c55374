/*
 * The start: does the host's part and no more. It starts the framework's App, joins the product's
 * plug-ins to it and shows the shell window, from which their pages are opened.
 */
using System;
using System.Windows.Forms;
using Torderel.Framework;
using Torderel.Framework.Shell;
using Torderel.ProDiag.PlugInInterfaces;
using Torderel.Security.DiagnoseIAM.Workflow;
using Torderel.Security.IAM.DiagnosePlugin.Globals;

namespace Security.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.BeginRun();
            var shell = new ShellForm(app.RootWorkItem);
            shell.AddFunction("IAM-Diagnose", () => DiagnoseToolPage(app).ActivateEntryPoint());
            Application.Run(shell);
            app.EndRun();
        }

        /// <summary>
        /// The diagnose host's part: one tool page entry per root work item, as the entry is a singleton.
        /// </summary>
        private static IToolPageEntry DiagnoseToolPage(App app)
        {
            var entry = (IToolPageEntry)app.RootWorkItem.WorkItems.Get(EntryPointKeys.DiagnoseIAMWorkItem)
                ?? app.RootWorkItem.WorkItems.AddNew<DiagnoseWorkItem>(EntryPointKeys.DiagnoseIAMWorkItem);
            entry.SetWorkspace(ShellForm.ContentWorkspaceKey);
            return entry;
        }
    }
}
