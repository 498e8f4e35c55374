/*
 * Stand-in for the host framework's work item manager: hands out a work item of a given interface
 * inside a parent work item, built from the loaded type that implements it when the parent has none.
 */
using System.Linq;
using Torderel.Framework.Host;

namespace Torderel.Framework.WorkItemModel
{
    public interface IWorkItemManager
    {
        T GetWorkItem<T>(WorkItem parent);
    }

    public class WorkItemManager : IWorkItemManager
    {
        public T GetWorkItem<T>(WorkItem parent)
        {
            var workItem = parent.WorkItems.OfType<T>().FirstOrDefault();
            if (workItem == null)
            {
                var type = TypeCatalog.LoadedAssemblies.SelectMany(TypeCatalog.Types).First(t => typeof(T).IsAssignableFrom(t) && typeof(WorkItem).IsAssignableFrom(t) && !t.IsAbstract);
                workItem = (T)parent.Items.AddNew(type, null);
            }
            return workItem;
        }
    }
}
