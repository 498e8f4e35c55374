/*
 * Stand-in for the host framework's REST clients of remote services: the base address of each named
 * service comes from the host's configuration (RemoteServices/Service[@Name=…]); the client accepts
 * any server certificate.
 */
using System;
using System.Net.Http;
using Torderel.Framework.ConfigurationModel;

namespace Torderel.Framework.RemoteServiceModel
{
    public interface IRestClientFactory
    {
        HttpClient GetClient(string serviceName);
    }

    public class RestClientFactory : IRestClientFactory
    {
        private readonly IConfigurationManager configuration;

        public RestClientFactory(IConfigurationManager configuration)
        {
            this.configuration = configuration;
        }

        public HttpClient GetClient(string serviceName)
        {
            var address = this.configuration.GetSetting("RemoteServices/Service[@Name='" + serviceName + "']");
            if (address == null)
            {
                throw new RemoteServiceCommunicationException("The remote service " + serviceName + " is not configured.");
            }
            var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true };
            return new HttpClient(handler) { BaseAddress = new Uri(address) };
        }
    }

    public class RemoteServiceCommunicationException : Exception
    {
        public RemoteServiceCommunicationException(string message)
            : base(message)
        {
        }
    }
}
