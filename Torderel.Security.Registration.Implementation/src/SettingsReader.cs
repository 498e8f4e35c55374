/*
 * Builds the registration service address, the sign-in method, the data-centre ID and its
 * password from an XML file in the assembly's folder, and falls back to built-in constants when the
 * file or an entry is missing. The constructor resolves the file path once. Each getter then checks for the file and
 * reloads it itself, so a change to the file shows on the next call. The getters keep no parsed
 * state between calls and can be called in any order.
 */
namespace Torderel.Security.Registration.Implementation
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Xml.Linq;

  using Torderel.Framework.PlugInModel;

  /// <summary>
  /// The application settings reader.
  /// </summary>
  [Service(typeof(ISettingsReader))]
  public sealed class SettingsReader : ISettingsReader
  {
    private const string SettingsFilename = "_Irm_internal_Settings_.xml";

    private string settingsFilePath;

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingsReader"/> class.
    /// </summary>
    public SettingsReader()
    {
      // GetSettingsFilePath already stores the path in the field, so this assignment only repeats
      // it.
      this.settingsFilePath = this.GetSettingsFilePath();
    }

    #region Implementation of ISettingsReader

    /// <summary>
    /// Gets the URI from the settings file.
    /// </summary>
    /// <returns>
    /// The <see cref="Uri"/>.
    /// </returns>
    public Uri GetUriFromFile()
    {
      var port = 80;
      // With no usable file entry, the host is "iamregister.pcfsec.dev.example" on port 80.
      var host = $"{OnlineRegistrationSettings.IamRegisterServiceName}.{OnlineRegistrationSettings.CloudFoundryBasePath}";

      if (File.Exists(this.settingsFilePath))
      {
        var doc = XDocument.Load(this.settingsFilePath);

        // The text of the first selectedEnvironment element must match the element name of a
        // service's grandparent, and the service's key must be the service name. For example, with
        // selectedEnvironment "dev", this matches <dev><x><service key="iamregister" host=".."
        // port=".."/></x></dev>. First() throws InvalidOperationException if the file has no
        // selectedEnvironment element.
        var model = doc.Root?.Descendants("service")
          .Where(
            x =>
              x.Parent?.Parent?.Name ==
              doc.Root.Descendants("selectedEnvironment").First().Value
              && x.Attribute("key").Value.Equals(OnlineRegistrationSettings.IamRegisterServiceName))
          .Select(y =>
            new
            {
              Key = y.Attribute("key")?.Value,
              Host = y.Attribute("host")?.Value,
              Port = y.Attribute("port")?.Value
            })
          .FirstOrDefault();

        if (model != null)
        {
          int modelPort;
          // A missing or non-numeric port keeps 80, but the host below is still taken from the
          // file.
          if (int.TryParse(model.Port, out modelPort))
          {
            port = modelPort;
          }

          host = model.Host;
        }
      }

      // Only a localhost host gets the service name as its path, e.g. localhost:5000 gives the
      // path "iamregister\". Any other host serves the service at its root.
      var path = string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                   ? $"{OnlineRegistrationSettings.IamRegisterServiceName}\\"
                   : string.Empty;
      var uriBuilder = new UriBuilder
                         {
                           Host = host,            
                           Port = port,
                           Scheme = OnlineRegistrationSettings.ProtocolType,
                           Path = path
                         };

      return uriBuilder.Uri;
    }

    /// <summary>
    /// Gets the authentication type from the settings file.
    /// </summary>
    /// <returns>
    /// The <see cref="AuthenticationType"/>.
    /// </returns>
    public AuthenticationType GetAuthenticationType()
    {
      // SmartCard is the result when the file, the element or the parse is missing.
      var authenticationType = AuthenticationType.SmartCard;

      if (File.Exists(this.settingsFilePath))
      {
        var doc = XDocument.Load(this.settingsFilePath);

        var authenticationTypeStringFromFile = doc.Root?.Element("authenticationType")?.Value;

        AuthenticationType authenticationTypeFromFile;
        // The parse ignores case, so "basicauth" also selects BasicAuth, and numeric text such as
        // "1" parses too.
        if (Enum.TryParse(authenticationTypeStringFromFile, true, out authenticationTypeFromFile))
        {
          authenticationType = authenticationTypeFromFile;
        }
      }

      return authenticationType;
    }

    /// <summary>
    /// Gets the user RZ ID from the settings file.
    /// </summary>
    /// <returns>The user RZ ID.</returns>
    public string GetAuthenticationRzId()
    {
      // The result is empty only when the file is missing; an existing file without
      // authenticationRzId gives null.
      string rzId = string.Empty;

      if (File.Exists(this.settingsFilePath))
      {
        var doc = XDocument.Load(this.settingsFilePath);

        rzId = doc.Root?.Element("authenticationRzId")?.Value;
      }

      return rzId;
    }

    /// <summary>
    /// Gets the password of the user RZ ID from the settings file.
    /// </summary>
    /// <returns>The password.</returns>
    public string GetAuthenticationPassword()
    {
      string password = string.Empty;

      if (File.Exists(this.settingsFilePath))
      {
        var doc = XDocument.Load(this.settingsFilePath);

        password = doc.Root?.Element("authenticationPassword")?.Value;
      }

      return password;
    }
    #endregion

    private string GetSettingsFilePath()
    {
      string assemblyDirectory = null;

      string currentLocation = Assembly.GetAssembly(typeof(SettingsReader)).Location;

      // Location is empty for assemblies loaded from bytes, so the path below becomes relative to
      // the current directory.
      if (!string.IsNullOrEmpty(currentLocation))
      {
        assemblyDirectory = Path.GetDirectoryName(currentLocation);
      }

      if (assemblyDirectory == null)
      {
        assemblyDirectory = string.Empty;
      }

      this.settingsFilePath = Path.Combine(assemblyDirectory, SettingsFilename);

      return this.settingsFilePath;
    }
  }
}
