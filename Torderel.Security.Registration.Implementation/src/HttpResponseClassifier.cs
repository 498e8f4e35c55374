/*
 * Maps HTTP responses from the registration and tenant lookup calls onto the contract result
 * enums. Every 2xx status is success. Otherwise the law office and employee classifiers switch on
 * the status code, and for 403 and 422 they look for known lower-cased phrases in the first
 * Registration-Error header value; for a law office 403 they also check the response body. Unknown
 * statuses and unknown phrases fall back to ServiceFailure, and the tenant lookup only tells
 * success from ServiceFailure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.ServiceModel;
using Torderel.Security.Registration.Contract;
using Torderel.Framework.Diagnostics;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Torderel.Security.Registration.Implementation
{
    /// <summary>
    /// Erzeugt LawOfficeResult oder EmployeeResult
    /// </summary>
    [Service(typeof(IHttpResponseClassifier))]
    public sealed class HttpResponseClassifier : IHttpResponseClassifier
    {
        /// <summary>
        /// HTTP status code 422 Unprocessable Entity
        /// </summary>
        private const int UnprocessableEntity = 422;

        /// <summary>
        /// Eine Klasse zum Schreiben in den Dapper 
        /// </summary>
        private readonly ITracer tracer;

        /// <summary>
        /// Erzeugt eine Instanz der Registration
        /// </summary>
        /// <param name="tracer">Service for write messages in dapper</param>
        public HttpResponseClassifier([ServiceDependency]ITracer tracer)
        {
            this.tracer = tracer;
        }
       
        /// <summary>
        /// Erzeugt eine LawOfficeResult
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis der Kanzleiregistrierung</param>
        /// <returns>LawOfficeResult</returns>
        public LawOfficeResult ClassifyLawOfficeResult([NotNull]HttpResponseMessage httpResponseMessage)
        {
            LawOfficeResult registerLawOfficeResult;
            // Any status from 200 to 299 counts as success without reading headers or body; only
            // failures are analysed further.
            if (this.IsSuccess(httpResponseMessage))
            {
                registerLawOfficeResult = LawOfficeResult.Success;
            }
            else
            {
                registerLawOfficeResult = this.AnalyseRegisterLawOfficeResponseMessage(httpResponseMessage);
            }
            return registerLawOfficeResult;
        }

        /// <summary>
        /// Erzeugt eine LawOfficeTenantIdResult
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis der Kanzleiregistrierung</param>
        /// <returns>LawOfficeTenantIdResult</returns>
        public LawOfficeTenantIdResult ClassifyLawOfficeTenantIdResult([NotNull]HttpResponseMessage httpResponseMessage)
        {
            // Any non-2xx status maps to ServiceFailure here; unlike the other two classifiers,
            // neither headers nor body are examined.
            LawOfficeTenantIdResult getLawOfficeTenantIdResult = LawOfficeTenantIdResult.ServiceFailure;

            if (this.IsSuccess(httpResponseMessage))
            {
                getLawOfficeTenantIdResult = LawOfficeTenantIdResult.Success;
            }
            
            return getLawOfficeTenantIdResult;
        }

        /// <summary>
        /// Erzeugt eine EmployeeResult
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis der Mitarbeiterregistrierung</param>
        /// <returns>EmployeeResult</returns>
        public EmployeeResult ClassifyEmployeeResult([NotNull]HttpResponseMessage httpResponseMessage)
        {
            EmployeeResult registerEmployeeResult;
            if (this.IsSuccess(httpResponseMessage))
            {
                registerEmployeeResult = EmployeeResult.Success;
            }
            else
            {
                registerEmployeeResult = this.AnalyseRegisterEmployeeResponseMessage(httpResponseMessage);
            }
            return registerEmployeeResult;
        }

        /// <summary>
        /// Prüft RegisterEmployee-Ergebnis
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis der Mitarbeiterregistrierung</param>
        /// <returns>RegisterEmployee-Ergebnis</returns>
        private EmployeeResult AnalyseRegisterEmployeeResponseMessage(HttpResponseMessage httpResponseMessage)
        {
            EmployeeResult registerEmployeeResult;
            switch (httpResponseMessage.StatusCode)
            {
                // For employee registration a 304 Not Modified is reported as BadRequest, whereas
                // the law office path maps the same status to PwpSuspended.
                case HttpStatusCode.NotModified:
                    registerEmployeeResult = EmployeeResult.BadRequest;
                    break;
                case HttpStatusCode.Forbidden:
                    registerEmployeeResult = EmployeeResult.Forbidden;
                    break;
                // Only a 422 depends on the Registration-Error header here; 400, 401, 500 and
                // every other unlisted status fall through to ServiceFailure.
                case (HttpStatusCode)HttpResponseClassifier.UnprocessableEntity:
                    registerEmployeeResult = this.ParseUnprocessableEntityRegisterEmployeeResponse(httpResponseMessage);
                    break;
                default:
                    registerEmployeeResult = EmployeeResult.ServiceFailure;
                    break;
            }
            return registerEmployeeResult;
        }

        /// <summary>
        /// Prüft RegisterLawOffice-Ergebnis
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis der Kanzleiregistrierung</param>
        /// <returns>RegisterLawOffice-Ergebnis</returns>
        private LawOfficeResult AnalyseRegisterLawOfficeResponseMessage(HttpResponseMessage httpResponseMessage)
        {
            LawOfficeResult registerLawOfficeResult;
            switch (httpResponseMessage.StatusCode)
            {
                // A 304 Not Modified is reported as PwpSuspended for office registration.
                case HttpStatusCode.NotModified:
                    registerLawOfficeResult = LawOfficeResult.PwpSuspended;
                    break;
                case HttpStatusCode.Forbidden:
                    // A 403 has two known meanings for office registration, told apart by the
                    // header and then the body in ParseForbiddenRegisterLawOfficeResponse.
                    registerLawOfficeResult = this.ParseForbiddenRegisterLawOfficeResponse(httpResponseMessage);
                    break;
                case (HttpStatusCode)HttpResponseClassifier.UnprocessableEntity:
                    registerLawOfficeResult = this.ParseUnprocessableEntityRegisterLawOfficeResponse(httpResponseMessage);
                    break;
                default:
                    registerLawOfficeResult = LawOfficeResult.ServiceFailure;
                    break;
            }
            return registerLawOfficeResult;
        }

        /// <summary>
        /// Prüft RegistrationHttpResponse, die von POST/registration/employee kommen
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis der Mitarbeiterregistrierung</param>
        /// <returns>RegisterEmployee-Ergebnis für HttpResponse 422</returns>
        /// <remarks>
        /// HTTP status code 422 Unprocessable Entity
        /// </remarks>
        private EmployeeResult ParseUnprocessableEntityRegisterEmployeeResponse(HttpResponseMessage httpResponseMessage)
        {
            // Matching is by substring on the lowered header value, so the service's casing does
            // not matter; for example "No RzId found for caller" gives OfficeEmployeeNotFound. A
            // missing header yields an empty string, which matches nothing and leaves
            // ServiceFailure.
            EmployeeResult registerEmployeeResult = EmployeeResult.ServiceFailure;
            string registrationError = this.GetFirstRegistrationErrorLowered(httpResponseMessage.Headers);
            if (registrationError.Contains("no rzid found"))
            {
                registerEmployeeResult = EmployeeResult.OfficeEmployeeNotFound;
            }
            else if (registrationError.Contains("gpnrs do not match"))
            {
                registerEmployeeResult = EmployeeResult.InvalidGpNrInNumis;
            }
            return registerEmployeeResult;
        }

        /// <summary>
        /// Prüft RegistrationHttpResponse, die von POST/registration/office kommen
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis der Kanzleiregistrierung</param>
        /// <returns>RegisterLawOffice-Ergebnis für HttpResponse 403</returns>
        private LawOfficeResult ParseForbiddenRegisterLawOfficeResponse(HttpResponseMessage httpResponseMessage)
        {
            LawOfficeResult registerLawOfficeResult = LawOfficeResult.ServiceFailure;
            string registerError = this.GetFirstRegistrationErrorLowered(httpResponseMessage.Headers);
            // The header is checked first, and the body is read only when the header does not
            // mention the calling RzId.
            if (registerError.Contains("aufrufende rzid"))
            {
                registerLawOfficeResult = LawOfficeResult.MultipleLawOfficeForOfficeEmployee;
            }
            else                
            {
                // Blocks on a thread-pool task to read the body synchronously; read failures come
                // back as an empty string, which matches nothing and leaves ServiceFailure.
                var content = Task.Run(() =>
                {
                    return this.ReadRegistrationHttpResponseMessageContentLoweredAsync(httpResponseMessage);
                }).Result;
                // For example, a body "Caller is not an admin of this office" is lowered and
                // matched, giving NoCallRightForRegisterLawOffice; any other 403 body yields
                // ServiceFailure.
                if (content.Contains("caller is not an admin"))
                {
                    registerLawOfficeResult = LawOfficeResult.NoCallRightForRegisterLawOffice;
                }
            }
            return registerLawOfficeResult;
        }

        /// <summary>
        /// Prüft RegistrationHttpResponse, die von POST/registration/office kommen
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis der Kanzleiregistrierung</param>
        /// <returns>RegisterLawOffice-Ergebnis für HttpResponse 422</returns>
        /// <remarks>
        /// HTTP status code 422 Unprocessable Entity
        /// </remarks>
        private LawOfficeResult ParseUnprocessableEntityRegisterLawOfficeResponse(HttpResponseMessage httpResponseMessage)
        {
            LawOfficeResult registerLawOfficeResult = LawOfficeResult.ServiceFailure;
            string registrationError = this.GetFirstRegistrationErrorLowered(httpResponseMessage.Headers);
            // The three phrases are tested in this order and the first match wins; a header with
            // none of them, or no header at all, leaves ServiceFailure.
            if (registrationError.Contains("keine personid gefunden"))
            {
                registerLawOfficeResult = LawOfficeResult.OfficeEmployeeNotFound;
            }
            else if (registrationError.Contains("keine gpnr gefunden"))                
            {
                registerLawOfficeResult = LawOfficeResult.InvalidGpNrInNumis;
            }
            else if (registrationError.Contains("keine stammdaten in numis"))
            {
                registerLawOfficeResult = LawOfficeResult.NoOfficeMasterInNumis;
            }
            return registerLawOfficeResult;
        }

        /// <summary>
        /// Liefert Registration-Error als Kleinbuchstaben
        /// </summary>
        /// <param name="httpResponseHeaders">Ergebnis der Kanzleiregistrierung</param>
        /// <returns>Registration-Error</returns>
        private string GetFirstRegistrationErrorLowered(HttpResponseHeaders httpResponseHeaders)
        {
            // Stays empty when the header is missing, so callers can call Contains on it in that
            // case without a null check.
            string registrationError = string.Empty;
            IEnumerable<string> valueList;
            if (httpResponseHeaders.TryGetValues("Registration-Error", out valueList))
            {
                // When the header occurs several times only the first value is used and the others
                // are ignored.
                registrationError = valueList.FirstOrDefault();
                // Blank values are returned unchanged, since lowering only matters for text that
                // is to be matched.
                if (!string.IsNullOrWhiteSpace(registrationError))
                {
                    registrationError = registrationError.ToLowerInvariant();
                }
            }
            return registrationError;
        }

        /// <summary>
        /// Liefert den Response-Inhalt als Kleinbuchstaben
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis der Kanzleiregistrierung</param>
        /// <returns>Response-Inhalt</returns>
        private async Task<string> ReadRegistrationHttpResponseMessageContentLoweredAsync(HttpResponseMessage httpResponseMessage)
        {
            string errorInContent = string.Empty;
            try
            {
                // Any failure while reading, including missing content, is traced and swallowed,
                // so the caller gets an empty string instead of an exception.
                errorInContent = await httpResponseMessage.Content.ReadAsStringAsync();
            }
            catch (Exception exception)
            {
                tracer.Trace(Level.Critical, "Exception in ReadRegistrationHttpResponseMessageContentLoweredAsync()");
                tracer.Trace(Level.Critical, exception);
            }
            // Lowered with the invariant culture so that phrase matching does not depend on the
            // current culture's casing rules.
            return errorInContent.ToLowerInvariant();
        }

        /// <summary>
        /// Prüft, ob das Webservice erfolgreich (true) war
        /// </summary>
        /// <param name="httpResponseMessage">Ergebnis der Kanzleiregistrierung</param>
        /// <returns>true, wenn der Webservicezugriff erfolgreich war</returns>
        private bool IsSuccess(HttpResponseMessage httpResponseMessage)
        {
            // IsSuccessStatusCode is true for 200 through 299, so 201 Created or 204 No Content
            // also count as success.
            return httpResponseMessage.IsSuccessStatusCode;
        }
    }
}
