/*
 * Stand-in for the host framework's trace levels.
 */
namespace Torderel.Framework.Diagnostics
{
    public enum Level
    {
        Off,
        Critical,
        Error,
        Warning,
        Information,
        Verbose,
        Info = Information
    }
}
