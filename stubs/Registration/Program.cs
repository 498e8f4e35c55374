/*
 * Stand-in for the online registration web service ("iamregister") that RegistrationService (Torderel.Security.Registration.Implementation) calls.
 * A loopback HTTP service that keeps law offices (tenants) and their employees, in a JSON data file if one is given.
 * Usage: mono Registration.exe [port, default 5088] [data file]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Registration
{
    /// <summary>
    /// A person as the client posts it.
    /// </summary>
    public sealed class Person
    {
        [JsonProperty("wma_id")]
        public long WmaId;

        [JsonProperty("first_name")]
        public string FirstName;

        [JsonProperty("last_name")]
        public string LastName;
    }

    /// <summary>
    /// A registered law office: its id, the RzId that registered it, its owner and its employees.
    /// </summary>
    public sealed class Tenant
    {
        [JsonProperty("tenant_id")]
        public long Id;

        [JsonProperty("rz_id")]
        public string RzId;

        [JsonProperty("owner")]
        public Person Owner;

        [JsonProperty("employees")]
        public List<Person> Employees = new List<Person>();
    }

    internal static class Program
    {
        private static List<Tenant> tenants = new List<Tenant>();

        private static string dataFile;

        private static void Main(string[] args)
        {
            var prefix = "http://127.0.0.1:" + (args.Length > 0 ? args[0] : "5088") + "/";
            dataFile = args.Length > 1 ? args[1] : null;
            if (dataFile != null && File.Exists(dataFile))
            {
                tenants = JsonConvert.DeserializeObject<List<Tenant>>(File.ReadAllText(dataFile));
            }
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Registration service listening on " + prefix);
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine(exception.Message);
                    try
                    {
                        Reply(context.Response, 400, "Bad request");
                    }
                    catch (ObjectDisposedException)
                    {
                        // Already answered by the listener itself (e.g. 411 for a POST without length).
                    }
                }
                Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.PathAndQuery, context.Response.StatusCode);
            }
        }

        private static void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var auth = request.Headers["Authorization"] ?? string.Empty;
            if (!auth.StartsWith("Basic "))
            {
                Reply(response, 401, "Basic authentication required");
                return;
            }
            // The caller is the RzId in "{rzId}:password".
            var rzId = Encoding.ASCII.GetString(Convert.FromBase64String(auth.Substring(6))).Split(':')[0];
            var path = request.Url.AbsolutePath.Trim('/');
            var person = request.HasEntityBody ? JsonConvert.DeserializeObject<Person>(new StreamReader(request.InputStream).ReadToEnd()) : null;
            var employee = Regex.Match(path, @"^v1/tenants/(\d+)/registration/employee$");
            if (request.HttpMethod == "POST" && path == "v1/registration/office")
            {
                RegisterOffice(request, response, rzId, person);
            }
            else if (request.HttpMethod == "GET" && path == "v1/tenants")
            {
                long wmaId;
                long.TryParse(request.QueryString["wma_id"], out wmaId);
                var tenant = TenantOf(wmaId);
                if (tenant == null)
                {
                    Reply(response, 404, "No tenant for wma_id " + wmaId);
                }
                else
                {
                    Reply(response, 200, null, new JObject { ["tenant_id"] = tenant.Id });
                }
            }
            else if (request.HttpMethod == "POST" && employee.Success)
            {
                RegisterEmployee(request, response, rzId, long.Parse(employee.Groups[1].Value), person);
            }
            else
            {
                Reply(response, 404, "Not found");
            }
        }

        private static void RegisterOffice(HttpListenerRequest request, HttpListenerResponse response, string rzId, Person person)
        {
            var tenant = TenantOf(person.WmaId);
            if (person.WmaId <= 0)
            {
                Reply(response, 422, "Keine PersonId gefunden fuer wma_id " + person.WmaId);
            }
            else if (rzId.Length == 0)
            {
                Reply(response, 422, "Keine GpNr gefunden: die aufrufende Anmeldung hat keine RzId");
            }
            else if (string.IsNullOrWhiteSpace(person.FirstName) || string.IsNullOrWhiteSpace(person.LastName))
            {
                Reply(response, 422, "Keine Stammdaten in Numis fuer wma_id " + person.WmaId);
            }
            else if (tenant != null && tenant.Owner.WmaId == person.WmaId && tenant.RzId == rzId)
            {
                // The same office registered again by the same caller: nothing changes.
                Reply(response, 304, null);
            }
            else if (tenant != null)
            {
                Reply(response, 403, "Caller is not an admin of tenant " + tenant.Id);
            }
            else if (tenants.Any(t => t.RzId == rzId))
            {
                Reply(response, 403, "Die aufrufende RzId " + rzId + " hat bereits eine Kanzlei");
            }
            else
            {
                tenant = new Tenant { Id = tenants.Select(t => t.Id).DefaultIfEmpty().Max() + 1, RzId = rzId, Owner = person };
                tenants.Add(tenant);
                Created(request, response, tenant);
            }
        }

        private static void RegisterEmployee(HttpListenerRequest request, HttpListenerResponse response, string rzId, long tenantId, Person person)
        {
            var tenant = tenants.FirstOrDefault(t => t.Id == tenantId);
            var other = TenantOf(person.WmaId);
            if (tenant == null || tenant.RzId != rzId)
            {
                Reply(response, 403, "Tenant " + tenantId + " is unknown or not registered by the calling RzId");
            }
            else if (person.WmaId <= 0)
            {
                Reply(response, 422, "No RzId found for wma_id " + person.WmaId);
            }
            else if (other == tenant)
            {
                // Already an employee (or the owner) of this office: nothing changes.
                Reply(response, 304, null);
            }
            else if (other != null)
            {
                Reply(response, 422, "GpNrs do not match: wma_id " + person.WmaId + " belongs to tenant " + other.Id);
            }
            else
            {
                tenant.Employees.Add(person);
                Created(request, response, tenant);
            }
        }

        /// <summary>
        /// The office a Wma id belongs to, as owner or employee, or null.
        /// </summary>
        private static Tenant TenantOf(long wmaId)
        {
            return tenants.FirstOrDefault(t => t.Owner.WmaId == wmaId || t.Employees.Any(e => e.WmaId == wmaId));
        }

        /// <summary>
        /// Stores the data and answers 201 with the absolute address of the office.
        /// </summary>
        private static void Created(HttpListenerRequest request, HttpListenerResponse response, Tenant tenant)
        {
            if (dataFile != null)
            {
                File.WriteAllText(dataFile, JsonConvert.SerializeObject(tenants, Formatting.Indented));
            }
            response.AddHeader("Location", request.Url.GetLeftPart(UriPartial.Authority) + "/v1/tenants/" + tenant.Id);
            Reply(response, 201, null, new JObject { ["tenant_id"] = tenant.Id });
        }

        /// <summary>
        /// Answers with a status, an error (Registration-Error header and JSON body) or a JSON body.
        /// </summary>
        private static void Reply(HttpListenerResponse response, int status, string error, JObject body = null)
        {
            response.StatusCode = status;
            if (error != null)
            {
                response.AddHeader("Registration-Error", error);
                body = new JObject { ["error"] = error };
            }
            var bytes = Encoding.UTF8.GetBytes(body == null ? string.Empty : body.ToString());
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
