/*
 * Gives the service address, sign-in method, data-centre ID and its password.
 */
namespace Torderel.Security.Registration.Implementation
{
  using System;

  public interface ISettingsReader
  {
    Uri GetUriFromFile();

    AuthenticationType GetAuthenticationType();

    string GetAuthenticationRzId();

    string GetAuthenticationPassword();
  }
}
