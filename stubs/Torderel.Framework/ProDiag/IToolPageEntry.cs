/*
 * Stand-in for the diagnose host's tool page contract: the host activates the entry and gives it
 * the workspace to show itself in.
 */
using System;

namespace Torderel.ProDiag.PlugInInterfaces
{
    public interface IToolPageEntry
    {
        event EventHandler BecameDirty;

        event EventHandler Saved;

        void ActivateEntryPoint();

        void SetWorkspace(string workspaceKey);

        void SaveContent();

        void RefreshContent();
    }
}
