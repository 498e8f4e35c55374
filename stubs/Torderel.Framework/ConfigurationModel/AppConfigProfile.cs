/*
 * Stand-in for the host framework's configuration profile of an application: its configuration is
 * the host's settings file (App.ConfigurationFile).
 */
namespace Torderel.Framework.ConfigurationModel
{
    public class AppConfigProfile
    {
    }
}
