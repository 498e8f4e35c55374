/*
 * Stand-in for the workplace host's service contact helper: the contact information shown for a
 * component.
 */
using Torderel.Arbeitsplatz.Core.Context;

namespace Torderel.Arbeitsplatz.Core.Interface.Util
{
    public static class ServiceKontaktHelper
    {
        public static ContextContentServiceKontaktInfos SetServiceKontaktInfosByComponentId(object owner, string componentId)
        {
            return new ContextContentServiceKontaktInfos { ComponentId = componentId };
        }
    }
}
