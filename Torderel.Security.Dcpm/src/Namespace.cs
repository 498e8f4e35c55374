/*
 * The trace category of this assembly.
 */
namespace Torderel.Security.IdentityManagement
{
    internal static class Namespace
    {
        public const string TraceCategory = "Torderel.Security.Dcpm";
    }
}
