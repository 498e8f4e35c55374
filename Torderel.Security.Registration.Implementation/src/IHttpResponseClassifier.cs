/*
 * Turns HTTP replies into contract results for office registration, tenant ID lookup and employee
 * registration.
 */
namespace Torderel.Security.Registration.Implementation
{
  using System.Net.Http;
  using Torderel.Security.Registration.Contract;

  public interface IHttpResponseClassifier
  {
    LawOfficeResult ClassifyLawOfficeResult(HttpResponseMessage httpResponseMessage);

    LawOfficeTenantIdResult ClassifyLawOfficeTenantIdResult(HttpResponseMessage httpResponseMessage);

    EmployeeResult ClassifyEmployeeResult(HttpResponseMessage httpResponseMessage);
  }
}
