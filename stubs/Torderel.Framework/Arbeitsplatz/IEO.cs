/*
 * Stand-in for the workplace host's object entry points: the mark of a work item the host may
 * activate for an object (e.g. from a context link), and the parameter type of that activation.
 */
namespace Torderel.Arbeitsplatz.IEO.PlugIn
{
    public interface IObjectProviderEntryPoint
    {
    }

    public class ObjectActivationActionParameter
    {
    }
}
