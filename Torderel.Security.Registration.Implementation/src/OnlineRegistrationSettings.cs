/*
 * Holds constants for the service scheme, host, name and resource paths.
 */
namespace Torderel.Security.Registration.Implementation
{
  public struct OnlineRegistrationSettings
  {
    public const string ProtocolType = "http";

    public const string CloudFoundryBasePath = "pcfsec.dev.example";

    public const string IamRegisterServiceName = "iamregister";

    public const string LawOfficeRegistrationResourcePath = "v1/registration/office";

    public const string GetLawOfficeTenantIdResourcePath = "v1/tenants";

    /// <summary>
    /// The {0} slot is filled by formatting, e.g. 42 gives v1/tenants/42/registration/employee.
    /// </summary>
    public const string LawOfficeEmployeeRegistrationResourcePath = "v1/tenants/{0}/registration/employee";
  }

  /// <summary>
  /// Enumeration für unterstütze Authentifizierungsmethoden
  /// </summary>
  public enum AuthenticationType
  {
    /// <summary>
    /// As the first member, SmartCard is 0 and so is the enum's default value.
    /// </summary>
    SmartCard,
    BasicAuth,
    /// <summary>
    /// The framework's REST client, which accepts any server certificate; the same as SmartCard.
    /// </summary>
    DefaultAcceptAnyServerCertificate = SmartCard
  }
}
