/*
 * Stand-in for the host framework's description of a resource that is asked for, e.g. an application (component id).
 */
namespace Torderel.Framework.Security.Authorization
{
    public class ResourceInfo
    {
        public string ComponentId { get; private set; }

        public static ResourceInfo CreateResourceInfoForApplicationRequest(string componentId)
        {
            return new ResourceInfo { ComponentId = componentId };
        }
    }
}
