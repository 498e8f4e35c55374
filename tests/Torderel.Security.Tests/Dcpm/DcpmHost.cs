using System;
using System.IO;
using System.Xml.Linq;
using Torderel.Framework;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Security.Tests.Dcpm
{
    /// <summary>
    /// Starts the stand-in host's App on the example's settings, pointed at the SQL Server replacement,
    /// with the given user logged on and offline mode on or off.
    /// </summary>
    public sealed class DcpmHost : IDisposable
    {
        private readonly string settingsFile = Path.GetTempFileName();

        public DcpmHost(SqlServerReplacement server, string logOnUser = "anna", bool offline = false)
        {
            string example = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "example");
            XElement settings = XElement.Load(Path.Combine(example, "Security.config.xml"));
            settings.Element("IamDatabase").Value = server.ConnectionString;
            settings.Element("LogOnUser").Value = logOnUser;
            settings.Element("OfflineMode").Value = offline.ToString();
            settings.Element("OfflineTokenFile").Value = Path.Combine(example, "DataCenterPasswords.token.xml");
            settings.Add(new XElement("SettingsDirectory", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
            settings.Save(settingsFile);
            App = new App { ConfigurationFile = settingsFile };
            App.BeginRun();
        }

        public App App { get; }

        public WorkItem Root => App.RootWorkItem;

        public void Dispose()
        {
            App.EndRun();
            File.Delete(settingsFile);
        }
    }
}
