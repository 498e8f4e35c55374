/*
 * Supplies IHttpClient instances to callers.
 */
namespace Torderel.Security.Registration.Implementation
{
  public interface IHttpClientFactory
  {
    IHttpClient GetHttpClient();
  }
}
