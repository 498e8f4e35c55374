/*
 * Stand-in for the diagnose host's tool page contract: the host activates the entry and gives it
 * the workspace to show itself in.
 */
namespace Torderel.ProDiag.PlugInInterfaces
{
    public interface IToolPageEntry
    {
        void ActivateEntryPoint();

        void SetWorkspace(string workspaceKey);
    }
}
