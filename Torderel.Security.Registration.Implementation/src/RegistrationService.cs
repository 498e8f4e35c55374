/*
 * Registers law offices and employees, and looks up an office's tenant id, through the
 * registration service's REST endpoints. Each public method resets its result property to
 * ServiceFailure and sends one request synchronously through a client from the HTTP client
 * factory. The response classifier then sets that property, and on success the tenant id is read
 * from the Location header or, for the lookup, from the JSON body. The return value is 0 whenever
 * no id was obtained, so callers check the matching result property for the reason; each property
 * holds the outcome of the most recent call of its kind on this instance.
 */
using System;
using System.Net;
using System.Net.Http;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.PlugInModel;
using Torderel.Security.Registration.Contract;
using Torderel.Framework.ServiceModel;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using Torderel.Framework.ObjectBuilder;

namespace Torderel.Security.Registration.Implementation
{
    /// <summary>
    /// Service für die Registrierung von Kanzleien und Mitarbeitern in der IAM
    /// </summary>
    [Service(typeof(IRegistrationService))]
    public sealed class RegistrationService : IRegistrationService
    {
        /// <summary>
        /// Runtime Adapter Http- Client
        /// </summary>
        private readonly IHttpClientFactory httpClientFactory;

        /// <summary>
        /// Die Analyse des httpResonses erfolgt in dieser Klasse z.B. AnalyseRegisterLawOfficeResponseMessage
        /// </summary>
        private readonly IHttpResponseClassifier httpResponseClassifier;

        /// <summary>
        /// Eine Klasse zum Schreiben in den Dapper 
        /// </summary>
        private readonly ITracer tracer;

        /// <summary>
        /// Erzeugt eine Instanz der Registration
        /// </summary>
        /// <param name="httpClientFactory">fabric for HttpClient</param>
        /// <param name="httpResponseClassifier">fuer das Erzeugen von LawOfficeResult und EmployeeResult</param>
        /// <param name="tracer">Service for write messages in dapper</param>
        [InjectionConstructor]
        public RegistrationService([ServiceDependency]IHttpClientFactory httpClientFactory,
                                   [ServiceDependency]IHttpResponseClassifier httpResponseClassifier,
                                   [ServiceDependency]ITracer tracer)
        {
            this.httpClientFactory = httpClientFactory;
            this.httpResponseClassifier = httpResponseClassifier;
            this.tracer = tracer;

            // Until a call completes, every result reads ServiceFailure, so querying a result
            // before any request never reports success.
            this.RegisterEmployeeResult = EmployeeResult.ServiceFailure;
            this.RegisterLawOfficeResult = LawOfficeResult.ServiceFailure;
            this.GetLawOfficeTenantIdResult = LawOfficeTenantIdResult.ServiceFailure;
        }


        /// <summary>
        /// Registriert die Kanzlei
        /// </summary>
        /// <param name="wmaId">employee id im WMA</param>
        /// <param name="givenname">Vorname</param>
        /// <param name="surname">Nachname</param>
        /// <returns>Tendant Id der Kanzlei</returns>
        public long RegisterLawOffice(long wmaId, 
                                      string givenname, 
                                      string surname)
        {
            tracer.TraceMethodBegin("RegisterLawOffice");
            long tendantId = 0;
            // Reset before the request so that a failure on this call cannot leave an earlier
            // call's success visible.
            this.RegisterLawOfficeResult = LawOfficeResult.ServiceFailure;

            // The body can be disposed when this block ends because SendPostRequestToCloudFoundry
            // blocks until the response has arrived.
            using (var postParameters = this.CreatePostParameter(wmaId, givenname, surname))
            {
                // Never throws for transport errors: if no client is available or the send fails,
                // it returns a 400 response built locally, which the classifier turns into
                // ServiceFailure.
                var httpResponseMessage = this.SendPostRequestToCloudFoundry("v1/registration/office", postParameters);
                this.UpdateRegisterLawOfficeResult(httpResponseMessage);
                if (this.RegisterLawOfficeResult == LawOfficeResult.Success)
                {
                    // The tenant id comes from the last segment of the Location header; for
                    // example, a path /v1/tenants/4711 gives 4711.
                    tendantId = this.GetTenantIdFromHttpLocationHeader(httpResponseMessage);
                    tracer.Trace(Level.Info, string.Format("Registered tendant ID is {0}", tendantId));
                }
                else
                {
                    tracer.TraceHttpResponseMessage(Level.Error, httpResponseMessage);
                }
                // Also reached on a success whose Location header holds no number, so such a
                // response is traced even though the result is Success; on failure the response is
                // traced a second time at Info level.
                if (tendantId == 0)
                    tracer.TraceHttpResponseMessage(Level.Info, httpResponseMessage);
            }
            tracer.TraceMethodEnd("RegisterLawOffice");
            return tendantId;
        }

        /// <summary>
        /// Gibt die erfolgreiche Registrierung zurück
        /// </summary>
        public LawOfficeResult RegisterLawOfficeResult { get; private set; }

        /// <summary>
        /// Liefert die Tendantid der Kanzlei
        /// </summary>
        /// <param name="employeeWmaId">employee id im WMA</param>
        /// <returns>Tendant Id der Kanzlei</returns>
        public long GetLawOfficeTenantId(long employeeWmaId)
        {
            tracer.TraceMethodBegin("GetLawOfficeTenantId");
            long tendantId = 0;
            this.GetLawOfficeTenantIdResult = LawOfficeTenantIdResult.ServiceFailure;

            // For example, employeeWmaId 123 gives v1/tenants?wma_id=123, resolved against the
            // client's base address.
            string resourcePath = string.Format("{0}?wma_id={1}", "v1/tenants", employeeWmaId);
            var httpResponseMessage = this.SendGetRequestToCloudFoundry(resourcePath);
            this.UpdateGetLawOfficeTenantIdResult(httpResponseMessage);
            if (this.GetLawOfficeTenantIdResult == LawOfficeTenantIdResult.Success)
            {
                // Unlike the registration calls, the lookup reads the id from the JSON body
                // instead of the Location header.
                tendantId = this.GetRegisteredLawOfficeTenantId(httpResponseMessage);
                tracer.Trace(Level.Info, string.Format("Registered tendant ID is {0}", tendantId));
            }
            else
            {
                tracer.TraceHttpResponseMessage(Level.Error, httpResponseMessage);
            }
            if (tendantId == 0)
                tracer.TraceHttpResponseMessage(Level.Info, httpResponseMessage);

            tracer.TraceMethodEnd("GetLawOfficeTenantId");
            return tendantId;
        }

        /// <summary>
        /// Gibt die erfolgreiche GetLawOfficeTenantId zurück
        /// </summary>
        public LawOfficeTenantIdResult GetLawOfficeTenantIdResult { get; private set; }

        /// <summary>
        /// Registriert den Mitarbeiter
        /// </summary>
        /// <param name="officeTenantId">tendant id der Kanzlei</param>
        /// <param name="wmaId">employee id im WMA</param>
        /// <param name="givenname">Vorname</param>
        /// <param name="surname">Nachname</param>
        /// <returns>Tendant Id der Kanzlei</returns>
        public long RegisterEmployee(long officeTenantId, 
                                     long wmaId, 
                                     string givenname, 
                                     string surname)
        {
            tracer.TraceMethodBegin("RegisterEmployee");
            long tendantId = 0;
            this.RegisterEmployeeResult = EmployeeResult.ServiceFailure;

            using (StringContent postParameters = this.CreatePostParameter(wmaId, givenname, surname))
            {
                // For example, officeTenantId 42 posts to v1/tenants/42/registration/employee with
                // the same body fields as the office registration.
                var httpResponseMessage = this.SendPostRequestToCloudFoundry(string.Format("v1/tenants/{0}/registration/employee", officeTenantId), postParameters);
                this.UpdateRegisterEmployeeResult(httpResponseMessage);
                if (this.RegisterEmployeeResult == EmployeeResult.Success)
                {
                    // Parsed from the Location header of the employee response; it is 0 when that
                    // header is missing or its last segment is not a number.
                    tendantId = this.GetTenantIdFromHttpLocationHeader(httpResponseMessage);
                    tracer.Trace(Level.Info, string.Format("Registered tendant ID is {0}", tendantId));
                    tracer.Trace(Level.Info, string.Format("The employee: {0} {1} was registered.", givenname, surname));
                }
                else
                {
                    tracer.Trace(Level.Error, string.Format("The employee: {0} {1} wasn't registered.", givenname, surname));
                    tracer.TraceHttpResponseMessage(Level.Error, httpResponseMessage);
                }
                if (tendantId == 0)
                    tracer.TraceHttpResponseMessage(Level.Info, httpResponseMessage);
            }
            tracer.TraceMethodEnd("RegisterEmployee");
            return tendantId;
        }

        /// <summary>
        /// Gibt die erfolgreiche Registrierung zurück
        /// </summary>
        public EmployeeResult RegisterEmployeeResult { get; private set; }

        /// <summary>
        /// aktualisiert die Eigenschaft RegisterLawOfficeResult
        /// </summary>
        /// <param name="httpResponseMessage">Http-Result eines Http-Requests</param>
        private void UpdateRegisterLawOfficeResult(HttpResponseMessage httpResponseMessage)
        {
            this.RegisterLawOfficeResult = this.httpResponseClassifier.ClassifyLawOfficeResult(httpResponseMessage);
            tracer.Trace(Level.Info, string.Format("RegisterLawOfficeResult is {0}", this.RegisterLawOfficeResult));
        }

        /// <summary>
        /// aktualisiert die Eigenschaft GetLawOfficeTenantIdResult
        /// </summary>
        /// <param name="httpResponseMessage">Http-Result eines Http-Requests</param>
        private void UpdateGetLawOfficeTenantIdResult(HttpResponseMessage httpResponseMessage)
        {
            this.GetLawOfficeTenantIdResult = this.httpResponseClassifier.ClassifyLawOfficeTenantIdResult(httpResponseMessage);
            tracer.Trace(Level.Info, string.Format("GetLawOfficeTenantIdResult is {0}", this.GetLawOfficeTenantIdResult));
        }

        /// <summary>
        /// aktualisiert die Eigenschaft RegisterEmployeeResult
        /// </summary>
        /// <param name="httpResponseMessage">Http-Result eines Http-Requests</param>
        private void UpdateRegisterEmployeeResult(HttpResponseMessage httpResponseMessage)
        {
            this.RegisterEmployeeResult = this.httpResponseClassifier.ClassifyEmployeeResult(httpResponseMessage);
            tracer.Trace(Level.Info, string.Format("RegisterEmployeeResult is {0}", this.RegisterEmployeeResult));
        }

        /// <summary>
        /// Synchroner Request auf CloudFoundry
        /// </summary>
        /// <param name="resourcePath">Compute Resource URI-Wert</param>
        /// <param name="httpContent">HttpContent</param>
        /// <returns>Http-Result</returns>
        private HttpResponseMessage SendPostRequestToCloudFoundry(string resourcePath, HttpContent httpContent)
        {
            // Runs the async send on the thread pool and blocks on Result, so the continuations
            // after await do not need the caller's synchronization context to resume.
            return Task.Run(() =>
            {
                return this.SendPostRequestToCloudFoundryAsync(resourcePath, httpContent);
            }).Result;
        }

        /// <summary>
        /// Synchroner Request auf CloudFoundry
        /// </summary>
        /// <param name="resourcePath">Compute Resource URI-Wert</param>
        /// <returns>Http-Result</returns>
        private HttpResponseMessage SendGetRequestToCloudFoundry(string resourcePath)
        {
            return Task.Run(() =>
            {
                return this.SendGetRequestToCloudFoundryAsync(resourcePath);
            }).Result;
        }
        
        /// <summary>
        /// Asynchroner Request auf CloudFoundry
        /// </summary>
        /// <param name="resourcePath">Compute Resource URI-Wert</param>
        /// <param name="postParameters">Http Post-Parameter</param>
        /// <returns>Http-Result</returns>
        private async Task<HttpResponseMessage> SendPostRequestToCloudFoundryAsync(string resourcePath, HttpContent postParameters)
        {
            // The default answer is a 400 response, returned whenever no client is available or
            // the send throws.
            var responseMessage = new HttpResponseMessage();
            responseMessage.StatusCode = HttpStatusCode.BadRequest;
            try
            {
                // A new client is created and disposed for every request, and disposing the
                // adapter also disposes the client it wraps.
                using (var client = httpClientFactory.GetHttpClient())
                {
                    if (client != null)
                    {
                        // Accept is cleared first so exactly one application/json entry is sent,
                        // even if the client arrived with Accept values already set.
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        // PostAsync buffers the whole response body by default, so the body can
                        // still be read after the client is disposed at the end of this block.
                        responseMessage = await client.PostAsync(resourcePath, postParameters);
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions are traced and swallowed, including one from GetHttpClient for an
                // unknown authentication type, leaving the 400 default.
                tracer.Trace(Level.Critical, "Exception in SendPostRequestToCloudFoundryAsync()");
                tracer.Trace(Level.Critical, exception);
            }
            return responseMessage;
        }

        /// <summary>
        /// Asynchroner Request auf CloudFoundry
        /// </summary>
        /// <param name="resourcePath">Compute Resource URI-Wert</param>
        /// <returns>Http-Result</returns>
        private async Task<HttpResponseMessage> SendGetRequestToCloudFoundryAsync(string resourcePath)
        {
            var responseMessage = new HttpResponseMessage();
            responseMessage.StatusCode = HttpStatusCode.BadRequest;
            try
            {
                using (var client = httpClientFactory.GetHttpClient())
                {
                    if (client != null)
                    {
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        // As with POST, the body is buffered, and
                        // GetRegisteredLawOfficeTenantIdAsync relies on that when it reads the
                        // body after this client is disposed.
                        responseMessage = await client.GetAsync(resourcePath);
                    }
                }
            }
            catch (Exception exception)
            {
                tracer.Trace(Level.Critical, "Exception in SendGetRequestToCloudFoundryAsync()");
                tracer.Trace(Level.Critical, exception);
            }
            return responseMessage;
        }

        /// <summary>
        /// Liefert die Tendant Id
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis Registrierung der Kanzlei</param>
        /// <returns>Tendant Id</returns>
        private long GetTenantIdFromHttpLocationHeader(HttpResponseMessage httpResponseMessage)
        {
            long tendantId = 0;
            string lastSegment = String.Empty;
            // A null Location header, or one without path segments, leaves the string empty; that
            // fails to parse and yields 0. A relative Location is read against the request's
            // address.
            var location = httpResponseMessage.Headers.Location;
            if (location != null && !location.IsAbsoluteUri)
            {
                location = new Uri(httpResponseMessage.RequestMessage.RequestUri, location);
            }
            if (location != null && location.Segments.Length > 0)
            {
                // For example, a Location path /v1/tenants/4711 has the segments /, v1/, tenants/
                // and 4711, and the last one parses to 4711; a trailing slash would leave 4711/,
                // which does not parse.
                lastSegment = location.Segments[location.Segments.Length - 1];
            }
            long tendantIdFromResponse;
            if(long.TryParse(lastSegment, out tendantIdFromResponse))
            {
                tendantId = tendantIdFromResponse;
            }
            return tendantId;
        }

        /// <summary>
        /// Liefert die registrierte LawOfficeTenantId
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis Registrierung der Kanzlei</param>
        /// <returns>Lawoffice TendantId</returns>
        private long GetRegisteredLawOfficeTenantId(HttpResponseMessage httpResponseMessage)
        {
            return Task.Run(() =>
            {
                return this.GetRegisteredLawOfficeTenantIdAsync(httpResponseMessage);
            }).Result;
        }
        
        /// <summary>
        /// Liefert die registrierte LawOfficeTenantId
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis Registrierung der Kanzlei</param>
        /// <returns>Lawoffice TendantId</returns>
        private async Task<long> GetRegisteredLawOfficeTenantIdAsync(HttpResponseMessage httpResponseMessage)
        {
            long tendantId = 0;
            try
            {
                string contentResult = await httpResponseMessage.Content.ReadAsStringAsync();
                // Starts with id 0, so an empty or blank body yields tenant id 0 without parsing.
                LawOfficeResponse lawOfficeResponse = new LawOfficeResponse();
                // DeserializeAnonymousType uses the default struct only as a type template. A body
                // without tenant_id leaves the id at 0, and malformed JSON throws into the catch
                // below, which also returns 0.
                if (!string.IsNullOrWhiteSpace(contentResult))
                {
                    // result looks like '{"tenant_id":123456}'
                    lawOfficeResponse = JsonConvert.DeserializeAnonymousType(contentResult, default(LawOfficeResponse));
                }
                tendantId = lawOfficeResponse.LawOfficeTenantId;
            }
            catch (Exception exception)
            {
                tracer.Trace(Level.Critical, "Exception in GetRegisteredLawOfficeTenantIdJsonAsync()");
                tracer.Trace(Level.Critical, exception);
            }
            return tendantId;
        }

        /// <summary>
        /// erzeugt den Parameter für den Http-Post-Request
        /// </summary>
        /// <param name="wmaId">employee id im WMA</param>
        /// <param name="givenname">Vorname</param>
        /// <param name="surname">Nachname</param>
        /// <returns>Http-Post-Parameter</returns>
        /// <remarks>
        /// StringContent implements IDisposable
        /// It is the container which holds the actual payload as an HTTP body when coming off the wire. 
        /// It is used when sending data, so is used for the body of an HttpResponseMessage or an HttpRequestMessage.
        /// </remarks>
        private StringContent CreatePostParameter(long wmaId, string givenname, string surname)
        {
            // For example, wmaId 123 with names X and Y gives a JSON object with wma_id 123,
            // first_name X and last_name Y; a null name is written as JSON null.
            var postParaMeters = new JObject();
            postParaMeters.Add(new JProperty("wma_id", wmaId));
            postParaMeters.Add(new JProperty("first_name", givenname));
            postParaMeters.Add(new JProperty("last_name", surname));
            // The caller owns the returned content and must dispose it after the request, as both
            // registration methods do with using.
            return new StringContent(postParaMeters.ToString(), Encoding.UTF8, "application/json");
        }
    }
}
