/*
 * Stand-in for the host framework's versions: the running workplace's version (that of the
 * framework) and their comparison.
 */
using System;
using System.Reflection;

[assembly: AssemblyVersion("1.0.0.0")]

namespace Torderel.Framework
{
    public static class TorderelVersion
    {
        public static int Compare(string version, string otherVersion)
        {
            return new Version(version).CompareTo(new Version(otherVersion));
        }
    }

    public static class NukoBase
    {
        public static string NukoVersion => typeof(NukoBase).Assembly.GetName().Version.ToString();
    }
}
