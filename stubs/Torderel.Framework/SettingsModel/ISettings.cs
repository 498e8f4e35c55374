/*
 * Stand-in for the host framework's settings contract: an object the settings manager saves when
 * it is dirty.
 */
namespace Torderel.Framework.SettingsModel
{
    public interface ISettings
    {
        bool IsDirty { get; set; }
    }
}
