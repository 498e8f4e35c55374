/*
 * Tests how the connector loads the authorization plug-in, and how its config database manager
 * lists, checks and stores IAM and NuKo data directories, all against the settings file next to
 * the test binaries. Start loads that file, lets a lambda edit its ConfigDB element and saves it
 * back. Dispose cleans the connector up and writes back the text read at construction, so each
 * test begins from the example settings. Tests that never call Start run on those settings
 * unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Torderel.Security.Iam;
using Xunit;

namespace Torderel.Security.Tests.Iam
{
    public sealed class ConnectorTests : IDisposable
    {
        private static readonly string SettingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Security.config.xml");
        /// <summary>
        /// Read per test instance before any edit, so Dispose can put the file's text back.
        /// </summary>
        private readonly string exampleSettings = File.ReadAllText(SettingsFile);
        private readonly Connector connector = new Connector();

        [Fact]
        public void LoadsTheAuthorizationPlugInWhileB0000476IsInstalledAndAfterCleanupFollowsTheSettings()
        {
            Assert.NotNull(this.connector.AuthorizationManager);
            this.connector.Cleanup();
            // The component is marked uninstalled only after Cleanup, so the null result shows
            // that the connector reads the edited file when asked again.
            Start(configDB => configDB.Elements("Component").First(c => (string)c.Attribute("Code") == "B0000476").SetAttributeValue("Installed", false));
            Assert.Null(this.connector.AuthorizationManager);
        }

        [Fact]
        public void ListsTheSortedDistinctIamDirectoriesOfAllServers()
        {
            Start(configDB => configDB.AddFirst(
                Server("localhost", true, @"\\localhost\IAM\Daten", @"\\127.0.0.1\IAM\Daten"),
                Server("backup", false, @"\\backup\IAM\Daten"),
                new XElement("Server", new XAttribute("Name", "ohne-iam"), new XAttribute("MicroKernel", true))));
            Assert.Equal(new[] { @"\\127.0.0.1\IAM\Daten", @"\\127.0.0.1\IAM\Schulung", @"\\localhost\IAM\Daten" },
                this.connector.ConfigDbManager.GetAvailableDataDirectoriesForIam());
        }

        [Fact]
        public void CheckingAUncPathGivesTheMatchingDirectoriesOfItsServer()
        {
            Assert.Equal(new[] { @"\\127.0.0.1\IAM\Schulung" }, this.connector.ConfigDbManager.CheckDataDirectoriesForIam(@"\\127.0.0.1\iam\schulung"));
            Assert.Equal(new[] { @"\\127.0.0.1\IAM\Daten", @"\\127.0.0.1\IAM\Schulung" }, this.connector.ConfigDbManager.CheckDataDirectoriesForIam(@"\\127.0.0.1\IAM"));
            Assert.Equal(new[] { @"\\127.0.0.1\NuKo\Daten" }, this.connector.ConfigDbManager.CheckDataDirectoriesForNuko(@"\\127.0.0.1\NuKo"));
        }

        [Theory]
        [InlineData(" ")]
        [InlineData(@"C:\IAM\Daten")]
        [InlineData(@"\\")]
        [InlineData(@"\\unbekannt\IAM\Daten")]
        public void CheckingABlankLocalOrUnknownServersPathGivesNothing(string path)
        {
            Assert.Empty(this.connector.ConfigDbManager.CheckDataDirectoriesForIam(path));
        }

        [Fact]
        public void SettingADirectoryStoresItAndRefusesAnInvalidOne()
        {
            // The bare IAM share matches more than one directory, as the previous test shows, and
            // is refused with ParamName path. The NuKo share is refused too, so only the full
            // Daten path should reach the file.
            Start(configDB => configDB.Element("Server").Element("Component").Element("Category").Add(new XElement("Directory", new XAttribute("PathDnc", @"\\127.0.0.1\IAM\Daten2"))));
            this.connector.ConfigDbManager.SetDataDirectoryForIam(@"\\127.0.0.1\IAM\Daten");
            Assert.Equal("path", Assert.Throws<ArgumentException>(() => this.connector.ConfigDbManager.SetDataDirectoryForIam(@"\\127.0.0.1\IAM")).ParamName);
            Assert.Throws<ArgumentException>(() => this.connector.ConfigDbManager.SetDataDirectoryForNuko(@"\\127.0.0.1\NuKo"));
            XDocument stored = XDocument.Load(SettingsFile);
            Assert.Equal(@"\\127.0.0.1\IAM\Daten", (string)stored.XPathEvaluate("string(/Settings/ConfigDB/Component[@Code='B0000376']/Category[@Name='DATA']/@InstallDirectory)"));
            // string() turns a missing attribute into an empty string, so this shows that the
            // refused NuKo call wrote nothing.
            Assert.Equal("", (string)stored.XPathEvaluate("string(/Settings/ConfigDB/Component[@Code='B0000009']/Category/@InstallDirectory)"));
        }

        public void Dispose()
        {
            this.connector.Cleanup();
            File.WriteAllText(SettingsFile, this.exampleSettings);
        }

        /// <summary>
        /// Builds a server shaped like the ones the storing test's XPath reads: component B0000376
        /// with a DATA category holding one Directory per path.
        /// </summary>
        private static XElement Server(string name, bool microKernel, params string[] iamDirectories)
        {
            return new XElement("Server", new XAttribute("Name", name), new XAttribute("MicroKernel", microKernel),
                new XElement("Component", new XAttribute("Code", "B0000376"),
                    new XElement("Category", new XAttribute("Name", "DATA"), iamDirectories.Select(d => new XElement("Directory", new XAttribute("PathDnc", d))))));
        }

        /// <summary>
        /// The example's settings, changed by <paramref name="edit"/>, as the program's settings file
        /// on which the connector starts its App.
        /// </summary>
        private static void Start(Action<XElement> edit)
        {
            XDocument settings = XDocument.Load(SettingsFile);
            edit(settings.Root.Element("ConfigDB"));
            settings.Save(SettingsFile);
        }
    }
}
