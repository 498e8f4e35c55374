/*
 * Stand-in for the host framework's environment manager: the components of this computer, whether
 * each is installed and where its programs are (here the ConfigDB's components, see
 * XmlConfigurationManager).
 */
namespace Torderel.Framework.Environment
{
    public interface IEnvironmentManager
    {
        IComponent GetComponent(string componentCode);
    }

    public interface IComponent
    {
        string ProgPath { get; }

        bool IsSuccessfullyInstalled();
    }
}
