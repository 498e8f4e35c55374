/*
 * Stand-in for the host framework's tracer: writes to the .NET trace listeners (under Mono e.g.
 * MONO_TRACE_LISTENER=Console.Error), one method per level, each with the category first.
 */
using System.Diagnostics;

namespace Torderel.Framework.Diagnostics
{
    public static class Tracer
    {
        public static void Error(string category, string message)
        {
            Trace.TraceError("{0}: {1}", category, message);
        }
    }
}
