/*
 * The IAM environment as the host's settings give it: PolicyManagementActive and OfflineMode (true or
 * false) and OfflineTokenFile, the token file that holds the data-centre passwords (XML) for offline use.
 */
using System.IO;
using System.Xml.Serialization;
using Torderel.ConfigDB;
using Torderel.Framework.ConfigurationModel;

namespace Torderel.Security.Iam.InternalContracts
{
    public class IamEnvironment : IIamEnvironment
    {
        private readonly IConfigurationManager configurationManager;

        public IamEnvironment(IConfigurationManager configurationManager)
        {
            this.configurationManager = configurationManager;
        }

        public bool PolicyManagementActive()
        {
            return bool.Parse(configurationManager.GetSetting("PolicyManagementActive"));
        }

        public bool CanUseOfflineToken(IConfigDB configDb)
        {
            return bool.Parse(configDb.GetSetting("OfflineMode"));
        }

        public string DataCenterPasswordsFileName(IConfigDB configDb)
        {
            return configDb.GetSetting("OfflineTokenFile");
        }

        public T ReadToken<T>(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
