using System;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Torderel.Framework;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.Security;
using Torderel.Security.Registration.Contract;
using Torderel.Security.Registration.Implementation;
using Xunit;

namespace Torderel.Security.Tests.Registration
{
    public sealed class RegistrationTests : IClassFixture<RegistrationServiceReplacement>, IDisposable
    {
        /// <summary>
        /// A new App is created for each test instance and ended in Dispose, so plug-ins and
        /// services are not shared between tests.
        /// </summary>
        private readonly App app = new App();
        private readonly int port;
        private readonly IRegistrationService service;

        public RegistrationTests(RegistrationServiceReplacement server)
        {
            port = server.Port;
            // The run has to begin before services are fetched. The IamServer plug-in is loaded
            // before the registration implementation.
            app.BeginRun();
            IPlugInManager plugIns = app.RootWorkItem.Services.Get<IPlugInManager>(true);
            plugIns.LoadPlugIn(null, "Torderel.Security.IamServer");
            plugIns.LoadPlugIn(null, "Torderel.Security.Registration.Implementation");
            service = app.RootWorkItem.Services.Get<IRegistrationService>(true);
        }

        [Fact]
        public void RegistersALawOfficeAsANewTenant()
        {
            RegistrationServiceReplacement.Use(port, "3001");
            // The second office is expected to get the next tenant id. For example, if the first
            // call returns 10, the second must return 11.
            long first = service.RegisterLawOffice(3001, "Anna", "Berger");
            RegistrationServiceReplacement.Use(port, "3002");
            Assert.Equal(first + 1, service.RegisterLawOffice(3002, "Ben", "Kurz"));
            Assert.Equal(LawOfficeResult.Successful, service.RegisterLawOfficeResult);
        }

        [Fact]
        public void LooksTheTenantUpByAnEmployeesWmaId()
        {
            RegistrationServiceReplacement.Use(port, "4001");
            long tenant = service.RegisterLawOffice(4001, "Anna", "Berger");
            Assert.Equal(tenant, service.GetLawOfficeTenantId(4001));
            Assert.Equal(LawOfficeTenantIdResult.Successful, service.GetLawOfficeTenantIdResult);
            // A WmaId that was never registered, here 4999, gives 0 and sets the result to Unknown
            // rather than throwing.
            Assert.Equal(0, service.GetLawOfficeTenantId(4999));
            Assert.Equal(LawOfficeTenantIdResult.Unknown, service.GetLawOfficeTenantIdResult);
        }

        [Fact]
        public void RegistersAnEmployeeInTheOfficesTenant()
        {
            RegistrationServiceReplacement.Use(port, "5001");
            long tenant = service.RegisterLawOffice(5001, "Anna", "Berger");
            // RegisterEmployee returns the tenant it registered into. After that call, looking up
            // the employee's WmaId 5002 must give the office's tenant.
            Assert.Equal(tenant, service.RegisterEmployee(tenant, 5002, "Ben", "Kurz"));
            Assert.Equal(EmployeeResult.Successful, service.RegisterEmployeeResult);
            Assert.Equal(tenant, service.GetLawOfficeTenantId(5002));
        }

        [Fact]
        public void FindsTheCurrentAndAllOfficeEmployeesInIam()
        {
            IRegistrationDataProvider provider = app.RootWorkItem.Services.Get<IRegistrationDataProvider>(true);
            // With the principal the test starts with, the current employee is Anna Berger with
            // WmaId 4711.
            OfficeEmployee current = provider.GetCurrentLawOfficeEmployee();
            Assert.Equal(new OfficeEmployee { Givenname = "Anna", Surname = "Berger", WmaId = 4711 }, current);
            Assert.Equal(new[] { "Anna Berger 4711", "Ben Kurz 4712" }, provider.GetAllLawOfficeEmployees().Select(e => e.Givenname + " " + e.Surname + " " + e.WmaId));

            // A TorderelPrincipal with TorderelId "admin" and a plain GenericPrincipal both give
            // OfficeEmployee.None. The second principal stays set on the thread after the test.
            Thread.CurrentPrincipal = new TorderelPrincipal("Ada Admin") { TorderelId = "admin" };
            Assert.Equal(OfficeEmployee.None, provider.GetCurrentLawOfficeEmployee());
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("anna"), new string[0]);
            Assert.Equal(OfficeEmployee.None, provider.GetCurrentLawOfficeEmployee());
        }

        [Fact]
        public void RefusedRegistrationsGiveTheirResultCodes()
        {
            RegistrationServiceReplacement.Use(port, "6001");
            // The first registration under RzId 6001 succeeds. Each later call through
            // AssertOffice or AssertEmployee must return 0 and set the listed code, and which code
            // appears depends only on the inputs and the current RzId.
            long tenant = service.RegisterLawOffice(6001, "Anna", "Berger");
            AssertOffice(LawOfficeResult.PwpSuspended, 6001, "Anna");
            AssertOffice(LawOfficeResult.TenantExists, 6002, "Ben");
            AssertOffice(LawOfficeResult.NoPersonIdFound, 0, "Ben");
            AssertOffice(LawOfficeResult.NoMasterDataFound, 6003, "");
            AssertEmployee(EmployeeResult.BadRequest, tenant, 6001);
            AssertEmployee(EmployeeResult.NoRzIdFound, tenant, 0);

            // Under RzId 6004 the same office input, 6001 with "Anna", now gives
            // InsufficientRights instead of PwpSuspended.
            RegistrationServiceReplacement.Use(port, "6004");
            AssertOffice(LawOfficeResult.InsufficientRights, 6001, "Anna");
            AssertEmployee(EmployeeResult.Forbidden, tenant, 6005);
            long other = service.RegisterLawOffice(6004, "Ben", "Kurz");
            AssertEmployee(EmployeeResult.BusinessPartnerIdDoesNotMatch, other, 6001);

            // An empty RzId gives NoBusinessPartnerIdFound.
            RegistrationServiceReplacement.Use(port, "");
            AssertOffice(LawOfficeResult.NoBusinessPartnerIdFound, 6006, "Ben");
            // This port comes fresh from FreePort and no service was started on it, so the call
            // gets no answer and the result is Unknown.
            RegistrationServiceReplacement.Use(RegistrationServiceReplacement.FreePort(), "6007");
            AssertOffice(LawOfficeResult.Unknown, 6007, "Ben");
        }

        [Theory]
        [InlineData(201, "", "http://127.0.0.1/v1/tenants/4711/", LawOfficeResult.Successful, 0L)]
        [InlineData(201, "", "/v1/tenants/4711", LawOfficeResult.Successful, 4711L)]
        [InlineData(201, "", "", LawOfficeResult.Successful, 0L)]
        [InlineData(403, "Verboten", "", LawOfficeResult.Unknown, 0L)]
        [InlineData(422, "Unbekannt", "", LawOfficeResult.Unknown, 0L)]
        public void AnswersGiveTheTenantIdOfTheirLocation(int status, string error, string location, LawOfficeResult expected, long tenant)
        {
            // Set by the listener callback to the Authorization header it received, and compared
            // after the call returns.
            string authorization = null;
            int answerPort = RegistrationServiceReplacement.FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + answerPort + "/");
            listener.Start();
            // Answers exactly one request, with the theory's status code and its
            // Registration-Error and Location headers.
            listener.GetContextAsync().ContinueWith(request =>
            {
                authorization = request.Result.Request.Headers["Authorization"];
                HttpListenerResponse response = request.Result.Response;
                response.StatusCode = status;
                response.AddHeader("Registration-Error", error);
                response.AddHeader("Location", location);
                response.Close();
            });
            // The tenant comes from the Location header. With 201, the absolute URL ending in a
            // slash gives 0, "/v1/tenants/4711" gives 4711, and an empty value gives 0. Statuses
            // 403 and 422 give Unknown and 0.
            RegistrationServiceReplacement.Use(answerPort, "1");
            Assert.Equal(tenant, service.RegisterLawOffice(1, "Anna", "Berger"));
            Assert.Equal(expected, service.RegisterLawOfficeResult);
            // The expected header is Basic authentication built from "1:local", where "1" is the
            // RzId written by Use.
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("1:local")), authorization);
            listener.Close();
        }

        public void Dispose()
        {
            app.EndRun();
        }

        /// <summary>
        /// Expects a refused office registration with surname "Kurz": a return of 0 and the given
        /// code.
        /// </summary>
        private void AssertOffice(LawOfficeResult expected, long wmaId, string givenname)
        {
            Assert.Equal(0, service.RegisterLawOffice(wmaId, givenname, "Kurz"));
            Assert.Equal(expected, service.RegisterLawOfficeResult);
        }

        /// <summary>
        /// Expects a refused employee registration of "Ben Kurz": a return of 0 and the given code.
        /// </summary>
        private void AssertEmployee(EmployeeResult expected, long tenant, long wmaId)
        {
            Assert.Equal(0, service.RegisterEmployee(tenant, wmaId, "Ben", "Kurz"));
            Assert.Equal(expected, service.RegisterEmployeeResult);
        }
    }
}
