/*
 * Stand-in for the host framework's settings store: each settings object is an XML file, named by
 * its key, in the folder of a settings context.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Torderel.Framework.SettingsModel
{
    public enum NotPresentBehavior
    {
        Ignore
    }

    public interface ISettingsManager
    {
        string ActiveSettingsContextKey { get; }

        void WriteSettings(object settings, string key);

        T ReadSettings<T>(string contextKey, string key, bool useActiveContextOnly, NotPresentBehavior notPresentBehavior = NotPresentBehavior.Ignore);
    }

    public class SettingsManager : ISettingsManager
    {
        private readonly string directory;

        public SettingsManager(string directory)
        {
            this.directory = directory;
        }

        /// <summary>
        /// The settings context written to: the current user's.
        /// </summary>
        public string ActiveSettingsContextKey { get; set; } = System.Environment.UserName;

        public void WriteSettings(object settings, string key)
        {
            var file = this.GetFile(this.ActiveSettingsContextKey, key);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var stream = File.Create(file))
            {
                new XmlSerializer(settings.GetType()).Serialize(stream, settings);
            }
        }

        /// <summary>
        /// Reads the settings stored under the key in the context; default when there are none.
        /// </summary>
        public T ReadSettings<T>(string contextKey, string key, bool useActiveContextOnly, NotPresentBehavior notPresentBehavior = NotPresentBehavior.Ignore)
        {
            var file = this.GetFile(contextKey, key);
            if (!File.Exists(file))
            {
                return default(T);
            }
            using (var stream = File.OpenRead(file))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        private string GetFile(string contextKey, string key)
        {
            return Path.Combine(this.directory, contextKey, key + ".xml");
        }
    }
}
