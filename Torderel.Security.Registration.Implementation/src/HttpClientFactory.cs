/*
 * Builds the IHttpClient used for each registration request, choosing how to build it from the
 * authentication type in the settings. For the accept-any-certificate setting it wraps the client
 * that the injected REST client factory returns for the "iamregister" name. For Basic
 * authentication it creates a new client whose base address and Authorization and Security-Scopes
 * headers come from settings. Every call returns a new adapter that the caller owns and must
 * dispose, and the first path can return null, which callers have to check before use.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.RemoteServiceModel;
using Torderel.Framework.ObjectBuilder;

namespace Torderel.Security.Registration.Implementation
{
    /// <summary>
    /// Erstellt HttpClient
    /// </summary>
    [Service(typeof(IHttpClientFactory))]
    public sealed class HttpClientFactory : IHttpClientFactory
    {
        /// <summary>
        /// For the client code, the service type is expected to be the fully qualified name of a type that implements IRestClientFactory
        /// </summary>
        private readonly IRestClientFactory restClientFactory;
      
        /// <summary>
        /// Service for reading settings
        /// </summary>
        private readonly ISettingsReader settingsReader;

        /// <summary>
        /// Write messages in Dapper
        /// </summary>
        private readonly ITracer tracer;
        
        /// <summary>
        /// Create Module
        /// </summary>
        /// <param name="restClientFactory">CloudFoundry Service</param>
        /// <param name="settingsReader">Service for reading settings</param>
        /// <param name="tracer">Service for write messages</param>
        [InjectionConstructor]
        public HttpClientFactory([ServiceDependency]IRestClientFactory restClientFactory, 
                                 [ServiceDependency]ISettingsReader settingsReader,
                                 [ServiceDependency]ITracer tracer)
        {
            this.restClientFactory = restClientFactory;
            this.settingsReader = settingsReader;
            this.tracer = tracer;
        }
        
        /// <summary>
        /// Erzeugt eine HttpClient (je nach Config. getUriFromFile/httpClient
        /// </summary>
        /// <returns>HttpClient die aktuell gesetzte Uri enthaelt</returns>
        public IHttpClient GetHttpClient()
        {
            var authenticationType = settingsReader.GetAuthenticationType();
            switch (authenticationType)
            {
                case AuthenticationType.DefaultAcceptAnyServerCertificate:
                    return GetDefaultHttpClient();
                case AuthenticationType.BasicAuth:
                    return GetBasicAuthHttpClient();
                default:
                    // Any value other than the two handled ones fails at once with an exception
                    // instead of returning null.
                    throw new ArgumentOutOfRangeException("authenticationType", authenticationType, "Unknown enum value.");
            }
        }

        private IHttpClient GetBasicAuthHttpClient()
        {
            // Declared outside the try so the catch can dispose a client that was already created
            // when a later settings read or header step throws; the exception is then rethrown
            // unchanged.
            IHttpClient httpClient = null;
            try
            {
                string userName = settingsReader.GetAuthenticationRzId();
                // The Basic credentials are the RzId, a colon and its password from the settings,
                // encoded as ASCII and then as Base64 below; each non-ASCII character becomes a
                // question mark in that encoding.
                byte[] byteArray = Encoding.ASCII.GetBytes(string.Format("{0}:{1}", userName, settingsReader.GetAuthenticationPassword()));
                httpClient = new HttpClientAdapter();
                httpClient.BaseAddress = settingsReader.GetUriFromFile();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                // Sent with every request made through this client, alongside the Authorization
                // header.
                httpClient.DefaultRequestHeaders.Add("Security-Scopes", "torderel:all");
            }
            catch
            {
                if (httpClient != null)
                {
                    httpClient.Dispose();
                }
                throw;
            }
            return httpClient;
        }

        /// <summary>
        /// Liefert eine Instanz des HttpClient zurueck aus dem Framework
        /// </summary>
        /// <returns>HttpClient die aktuell gesetzte Uri enthaelt</returns>
        private IHttpClient GetDefaultHttpClient()  
        {
            IHttpClient httpClient = null;

            // Without a REST client factory no client is created and null is returned.
            if (restClientFactory != null)
            {
                try
                {
                    // The factory's client is wrapped, so disposing the adapter after a request
                    // also disposes that client.
                    httpClient = new HttpClientAdapter(restClientFactory.GetClient("iamregister"));
                }
                catch (RemoteServiceCommunicationException exception)
                {
                    // A communication failure is only traced, not rethrown; the method then
                    // returns null and RegistrationService skips the request and reports its
                    // default 400 response.
                    tracer.Trace(Level.Critical, exception);
                }
            }
            return httpClient;
        }
    }
}
