/*
 * Gives the service address, sign-in method and data-centre ID.
 */
namespace Torderel.Security.Registration.Implementation
{
  using System;

  public interface ISettingsReader
  {
    Uri GetUriFromFile();

    AuthenticationType GetAuthenticationType();

    string GetAuthenticationRzId();
  }
}
