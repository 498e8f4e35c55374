/*
 * Checks that a diagnose work item, added under a running App, starts its run only on the first
 * tool-page activation, while every activation raises Activated and leaves it Active.
 */
using Torderel.Framework;
using Torderel.Framework.WorkItemModel;
using Torderel.ProDiag.PlugInInterfaces;
using Torderel.Security.DiagnoseIAM.Workflow;
using Torderel.Security.IAM.DiagnosePlugin.Globals;
using Xunit;

namespace Torderel.Security.Tests.DiagnoseIAM
{
    public class DiagnoseWorkItemTests
    {
        [Fact]
        public void FirstActivationRunsTheToolPageLaterOnesActivateItAgain()
        {
            var app = new App();
            app.BeginRun();
            var workItem = app.RootWorkItem.WorkItems.AddNew<DiagnoseWorkItem>(EntryPointKeys.DiagnoseIAMWorkItem);
            int runs = 0, activations = 0;
            workItem.RunStarted += (sender, e) => runs++;
            workItem.Activated += (sender, e) => activations++;
            var entry = (IToolPageEntry)workItem;

            // The two activations through the tool-page interface are the whole stimulus: one run
            // and two activations are expected, so a second run would show as runs equal to 2.
            entry.ActivateEntryPoint();
            entry.ActivateEntryPoint();

            Assert.Equal(1, runs);
            Assert.Equal(2, activations);
            Assert.Equal(WorkItemStatus.Active, workItem.Status);
            app.EndRun();
        }
    }
}
