/*
 * Stand-in for the workplace host's object entry points: a work item the host activates for an
 * object, e.g. from a context link.
 */
using System.Collections.Generic;

namespace Torderel.Arbeitsplatz.IEO.PlugIn
{
    public interface IObjectProviderEntryPoint
    {
        void ActivateEntryPoint();

        void DeActivateEntryPoint();

        void SetActivationActionParameter(ObjectActivationActionParameter parameter);

        void SetCustomParameter(Dictionary<string, object> parameter);
    }

    public class ObjectActivationActionParameter
    {
    }
}
