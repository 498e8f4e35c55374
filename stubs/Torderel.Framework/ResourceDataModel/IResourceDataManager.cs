/*
 * Stand-in for the host framework's resource data manager: the texts of the host's and the
 * plug-ins' resources by id.
 */
namespace Torderel.Framework.ResourceDataModel
{
    public interface IResourceDataManager
    {
        /// <summary>
        /// The text of the id in the resources; the id itself when none has it.
        /// </summary>
        string GetString(string resourceId);
    }

    public class ResourceDataManager : IResourceDataManager
    {
        public string GetString(string resourceId)
        {
            return Messages.MessageManager.GetText(resourceId);
        }
    }
}
