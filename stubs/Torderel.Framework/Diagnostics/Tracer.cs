/*
 * Stand-in for the host framework's tracer: writes to the .NET trace listeners (under Mono e.g.
 * MONO_TRACE_LISTENER=Console.Error), one method per level, each with the category first.
 */
using System;
using System.Diagnostics;

namespace Torderel.Framework.Diagnostics
{
    public static class Tracer
    {
        public static void Critical(string category, string message)
        {
            Trace.TraceError("{0}: {1}", category, message);
        }

        public static void Error(string category, string message)
        {
            Trace.TraceError("{0}: {1}", category, message);
        }

        public static void Warning(string category, string message)
        {
            Trace.TraceWarning("{0}: {1}", category, message);
        }

        public static void Information(string category, string message)
        {
            Trace.TraceInformation("{0}: {1}", category, message);
        }

        public static void Verbose(string category, string message)
        {
            Trace.WriteLine(message, category);
        }

        public static void CriticalException(string category, Exception exception)
        {
            Critical(category, exception.ToString());
        }

        public static void ErrorException(string category, Exception exception)
        {
            Error(category, exception.ToString());
        }

        public static void WarningException(string category, Exception exception)
        {
            Warning(category, exception.ToString());
        }

        public static void InformationException(string category, Exception exception)
        {
            Information(category, exception.ToString());
        }

        public static void VerboseException(string category, Exception exception)
        {
            Verbose(category, exception.ToString());
        }
    }
}
