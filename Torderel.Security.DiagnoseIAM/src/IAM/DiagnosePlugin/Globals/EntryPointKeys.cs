/*
 * Holds the entry point key, identical to the name in DiagnoseWorkItem's WorkItem attribute.
 */
namespace Torderel.Security.IAM.DiagnosePlugin.Globals
{
	public static class EntryPointKeys
	{
		public const string DiagnoseIAMWorkItem = "Torderel.Security.DiagnoseIAM.Workflow.DiagnoseWorkItem";
	}
}
