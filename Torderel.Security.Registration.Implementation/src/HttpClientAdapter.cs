/*
 * Wraps a System.Net.Http.HttpClient behind the IHttpClient interface, and every member forwards
 * directly to the wrapped client: base address, default headers, POST, GET and Dispose. The
 * adapter owns the client it holds, so Dispose always disposes it, even when it came from the
 * caller.
 */
using System;
using System.Net.Http;
using Torderel.Framework.Diagnostics;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Torderel.Security.Registration.Implementation
{
    /// <summary>
    /// System.Net.Http.HttpClient adapter
    /// Bietet vor allem Testbarkeit an in der Implementierung
    /// </summary>
    public sealed class HttpClientAdapter : IHttpClient
    {
        /// <summary>
        /// System.Net.Http.HttpClient
        /// </summary>
        private readonly HttpClient httpClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpClientAdapter"/> class.
        /// </summary>
        public HttpClientAdapter()
        {
            // Creates a fresh client with no base address or default headers; callers set these
            // afterwards, as HttpClientFactory does for Basic authentication.
            httpClient = new HttpClient();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpClientAdapter"/> class.
        /// </summary>
        /// <param name="httpClient">System.Net.Http.HttpClient</param>
        public HttpClientAdapter([NotNull] HttpClient httpClient)
        {
            // Stores the caller's client by reference, so header changes made through this adapter
            // act on that same client, and Dispose below disposes it too.
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Gets or sets the base address.
        /// </summary>
        /// <value>
        /// The base address.
        /// </value>
        public Uri BaseAddress 
        {
            get
            {
                return httpClient.BaseAddress;
            }
            set 
            {
                httpClient.BaseAddress = value;
            }
        }

        /// <summary>
        /// Gets the default request headers.
        /// </summary>
        /// <value>
        /// The default request headers.
        /// </value>
        public HttpRequestHeaders DefaultRequestHeaders
        {
            get
            {
                return httpClient.DefaultRequestHeaders;
            }
        }

        /// <summary>
        /// Sends a POST request to the specific Uri as an asynchronous operation.
        /// </summary>
        /// <param name="requestUri">The Uri the request is sent to.</param>
        /// <param name="httpContent">The HTTP content sent to the server.</param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        public Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent httpContent)
        {
            // A relative requestUri is resolved against BaseAddress, so BaseAddress must be set
            // before posting a relative path such as the registration endpoints.
            return httpClient.PostAsync(requestUri, httpContent);
        }

        /// <summary>
        /// Sends a GET request to the specific Uri as an asynchronous operation.
        /// </summary>
        /// <param name="requestUri">The Uri the request is sent to.</param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        public Task<HttpResponseMessage> GetAsync(string requestUri)
        {
            // Same resolution rule as PostAsync: a relative path only works once BaseAddress is
            // set.
            return httpClient.GetAsync(requestUri);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disposes the wrapped client whichever constructor supplied it, so a client passed in
            // from outside must not be used again after this adapter is disposed.
            httpClient.Dispose();
        }
    }
}
