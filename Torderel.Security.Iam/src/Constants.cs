/*
 * Holds the program's display name for shared use.
 */
namespace Torderel.Security.Iam
{
    internal static class Constants
    {
        internal static string ProgramName = "Lokales Arbeiten einrichten";
    }
}
