/*
 * Stand-in for the workplace host's plug-in contract: prerequisites that lock function keys, the
 * user-interface entry point the host executes commands on, the object provider manager that opens
 * a page by its object key, and the type catalog.
 */
using System.Collections.Generic;

namespace Torderel.Arbeitsplatz.Core.PlugIns
{
    /// <summary>
    /// A condition of a component; while it is not fulfilled, the host locks its function keys.
    /// </summary>
    public abstract class Prerequisite
    {
        protected Prerequisite(string componentId, IList<string> functionKeysToLockOnFailure)
        {
            this.ComponentId = componentId;
            this.FunctionKeysToLockOnFailure = functionKeysToLockOnFailure;
        }

        public string ComponentId { get; }

        public IList<string> FunctionKeysToLockOnFailure { get; }

        public bool IsFulfilled { get; set; }

        public virtual void Check()
        {
        }
    }

    public interface IPrerequisitesEntryPoint
    {
        IList<Prerequisite> GetPrerequisites();
    }

    public interface IUIWorkItemEntryPoint
    {
        void Execute(string command, object[] parameters);
    }

    public interface IObjectProviderManager
    {
        void RunObject(string objectKey);
    }

    /// <summary>
    /// The host's registered types by id; null for an unknown id.
    /// </summary>
    public interface ITypeCatalog
    {
        System.Type GetRegisteredType(string id);
    }
}
