/*
 * Wraps an HTTP client so it can be swapped out, with only a base address, default headers, POST,
 * GET and disposal.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Torderel.Security.Registration.Implementation
{
  public interface IHttpClient : IDisposable
  {
    Uri BaseAddress { get; set; }

    HttpRequestHeaders DefaultRequestHeaders { get; }

    Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent httpContent);

    Task<HttpResponseMessage> GetAsync(string requestUri);
  }
}
