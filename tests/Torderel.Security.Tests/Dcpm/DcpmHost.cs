using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Torderel.Framework;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Security.Tests.Dcpm
{
    /// <summary>
    /// Starts the stand-in host's App on the example's settings, pointed at the SQL Server replacement if one is given,
    /// with the given user logged on and offline mode on or off; further changes of the settings by <paramref name="edit"/>.
    /// </summary>
    public sealed class DcpmHost : IDisposable
    {
        private readonly string settingsFile = Path.GetTempFileName();

        public DcpmHost(SqlServerReplacement server, string logOnUser = "anna", bool offline = false, Action<XElement> edit = null)
        {
            string example = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "example");
            XElement settings = XElement.Load(Path.Combine(example, "Security.config.xml"));
            if (server != null)
            {
                settings.Element("IamDatabase").Value = server.ConnectionString;
            }
            settings.Element("LogOnUser").Value = logOnUser;
            settings.Element("OfflineMode").Value = offline.ToString();
            settings.Element("OfflineTokenFile").Value = Path.Combine(example, "DataCenterPasswords.token.xml");
            settings.Add(new XElement("SettingsDirectory", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
            edit?.Invoke(settings);
            settings.Save(settingsFile);
            App = new App { ConfigurationFile = settingsFile };
            App.BeginRun();
        }

        public App App { get; }

        public WorkItem Root => App.RootWorkItem;

        /// <summary>
        /// Pumps the user interface's messages until the condition holds (pages load off that thread
        /// and bind on it), for five seconds at most.
        /// </summary>
        public static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Handles the window that appears next, once.
        /// </summary>
        public static void OnIdle<T>(Func<T> find, Action<T> handle)
            where T : class
        {
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                T window = find();
                if (window != null)
                {
                    Application.Idle -= idle;
                    handle(window);
                }
            };
            Application.Idle += idle;
        }

        public void Dispose()
        {
            App.EndRun();
            File.Delete(settingsFile);
        }
    }
}
