using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;
using Torderel.Framework;
using Torderel.Security.Iam;
using Xunit;

namespace Torderel.Security.Tests.Iam
{
    public sealed class ConnectorTests : IDisposable
    {
        private readonly string settingsFile = Path.GetTempFileName();
        private readonly Connector connector = new Connector();

        [Fact]
        public void HandsOutItsServicesFromARunningApp()
        {
            Assert.NotNull(this.connector.ClaimService);
            Assert.NotNull(this.connector.ConfigDbManager);
            Assert.IsType<IamServer.AuthorizationManager>(this.connector.AuthorizationManager);
        }

        [Fact]
        public void GivesNoAuthorizationManagerWhenB0000476IsNotInstalled()
        {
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
            Start();
            Assert.Equal(new[] { @"\\127.0.0.1\IAM\Schulung" }, this.connector.ConfigDbManager.CheckDataDirectoriesForIam(@"\\127.0.0.1\iam\schulung"));
            Assert.Equal(new[] { @"\\127.0.0.1\NuKo\Daten" }, this.connector.ConfigDbManager.CheckDataDirectoriesForNuko(@"\\127.0.0.1\NuKo"));
        }

        [Theory]
        [InlineData(" ")]
        [InlineData(@"C:\IAM\Daten")]
        [InlineData(@"\\")]
        [InlineData(@"\\unbekannt\IAM\Daten")]
        public void CheckingABlankLocalOrUnknownServersPathGivesNothing(string path)
        {
            Start();
            Assert.Empty(this.connector.ConfigDbManager.CheckDataDirectoriesForIam(path));
        }

        [Fact]
        public void CheckingAPathThatSeveralDirectoriesStartWithGivesAllOfThem()
        {
            Start();
            Assert.Equal(new[] { @"\\127.0.0.1\IAM\Daten", @"\\127.0.0.1\IAM\Schulung" }, this.connector.ConfigDbManager.CheckDataDirectoriesForIam(@"\\127.0.0.1\IAM"));
        }

        [Fact]
        public void SettingADirectoryStoresItAndRefusesAnInvalidOne()
        {
            Start();
            this.connector.ConfigDbManager.SetDataDirectoryForIam(@"\\127.0.0.1\IAM\Schulung");
            Assert.Equal("path", Assert.Throws<ArgumentException>(() => this.connector.ConfigDbManager.SetDataDirectoryForIam(@"\\127.0.0.1\IAM")).ParamName);
            Assert.Throws<ArgumentException>(() => this.connector.ConfigDbManager.SetDataDirectoryForNuko(@"\\127.0.0.1\NuKo"));
            XDocument stored = XDocument.Load(this.settingsFile);
            Assert.Equal(@"\\127.0.0.1\IAM\Schulung", (string)stored.XPathEvaluate("string(/Settings/ConfigDB/Component[@Code='B0000376']/Category[@Name='DATA']/@InstallDirectory)"));
            Assert.Equal("", (string)stored.XPathEvaluate("string(/Settings/ConfigDB/Component[@Code='B0000009']/Category/@InstallDirectory)"));
        }

        public void Dispose()
        {
            this.connector.Cleanup();
            File.Delete(this.settingsFile);
        }

        private static XElement Server(string name, bool microKernel, params string[] iamDirectories)
        {
            return new XElement("Server", new XAttribute("Name", name), new XAttribute("MicroKernel", microKernel),
                new XElement("Component", new XAttribute("Code", "B0000376"),
                    new XElement("Category", new XAttribute("Name", "DATA"), iamDirectories.Select(d => new XElement("Directory", new XAttribute("PathDnc", d))))));
        }

        /// <summary>
        /// Gives the connector an App running on a copy of the example's settings, changed by <paramref name="edit"/>;
        /// the connector would start one on the program's settings file itself.
        /// </summary>
        private void Start(Action<XElement> edit = null)
        {
            XDocument settings = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Security.config.xml"));
            edit?.Invoke(settings.Root.Element("ConfigDB"));
            settings.Save(this.settingsFile);
            var app = new App { ConfigurationFile = this.settingsFile };
            app.BeginRun();
            typeof(Connector).GetField("dflApp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this.connector, app);
        }
    }
}
