/*
 * Stand-in for the IAM server's identity management service: the identity providers and the
 * TORDEREL identities with their base identities, held in memory, seeded from the data file's
 * IdentityManagement section (the providers with their endpoints, availability and policy
 * assertions; the settings' values; an identity's error, e.g. IDM29006); its settings also hold the
 * version of the rescue program last created (none at first).
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;
using Torderel.Security.IdentityManagement.Messages;

namespace Torderel.Security.IamServer
{
    [Service(typeof(IIdentityManager))]
    [Service(typeof(IInternalIdentityManager))]
    public class IdentityManager : IInternalIdentityManager
    {
        private readonly IdentityProviderInfos providers = new IdentityProviderInfos();
        private readonly TorderelIdentities identities = new TorderelIdentities();

        public IdentityManager()
        {
            var section = IamServerData.Section("IdentityManagement");
            this.providers.AddRange(section.Elements("Provider").Select(p => new IdentityProviderInfo
            {
                ProviderIdentifier = new ProviderIdentifier { ProviderType = Provider((string)p.Attribute("Type")).ProviderType, ProviderEndpoint = (string)p.Attribute("Endpoint") },
                Available = (bool?)p.Attribute("Available") ?? true,
                ProviderSpecificData = new ProviderSpecificData { ProviderPolicy = new ProviderPolicy { PolicyAssertions = p.Elements("PolicyAssertion").Select(a => new PolicyAssertion { Name = (string)a.Attribute("Name"), Value = (string)a.Attribute("Value") }).ToList() } }
            }));
            foreach (var setting in section.Elements("Settings").Attributes())
            {
                var property = typeof(IdentityManagerSettings).GetProperty(setting.Name.LocalName);
                property.SetValue(this.Settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(setting.Value));
            }
            this.identities.AddRange(section.Elements("Identity").Select(i => new TorderelIdentity
            {
                Identifier = (string)i.Attribute("Identifier"),
                Givenname = (string)i.Attribute("Givenname"),
                Surname = (string)i.Attribute("Surname"),
                BaseIdentities = i.Elements("BaseIdentity").Select(b => new BaseIdentity { Identifier = (string)b.Attribute("Identifier"), ProviderIdentifier = Provider((string)b.Attribute("Provider")) }).ToList(),
                ReturnMessage = i.Attribute("Error") == null ? null : new ReturnMessage { MessageId = (string)i.Attribute("Error"), MessageType = ReturnMessageType.Error }
            }));
        }

        public IdentityManagerSettings Settings { get; private set; } = new IdentityManagerSettings();

        public void SaveSettings(IdentityManagerSettings settings)
        {
            this.Settings = settings;
        }

        internal void Add(TorderelIdentity torderelIdentity)
        {
            this.identities.Add(torderelIdentity);
        }

        public TorderelIdentityResponse GetTorderelIdentity(TorderelIdentityRequest request)
        {
            return new TorderelIdentityResponse { TorderelIdentity = this.identities.Single(i => i.Identifier == request.TorderelIdentityIdentifier) };
        }

        /// <summary>
        /// All identities, or those with a base identity at the request's provider; the list carries
        /// the error of its first identity in error (e.g. IDM29006, changed group memberships).
        /// </summary>
        public GetTorderelIdentitiesResponse GetTorderelIdentities(GetTorderelIdentitiesRequest request)
        {
            var provider = request.ProviderAndIdentityIdentifier.ProviderIdentifier;
            var found = new TorderelIdentities();
            found.AddRange(this.identities.Where(i => provider == null || i.BaseIdentities.Any(b => b.ProviderIdentifier.ProviderType == provider.ProviderType)));
            found.ReturnMessage = found.FirstOrDefault(i => i.IsError())?.ReturnMessage;
            return new GetTorderelIdentitiesResponse { TorderelIdentities = found };
        }

        public GetProviderInfosResponse GetProviderInfos()
        {
            return new GetProviderInfosResponse { IdentityProviderInfos = this.providers };
        }

        private static ProviderIdentifier Provider(string providerType)
        {
            return new ProviderIdentifier { ProviderType = (ProviderType)Enum.Parse(typeof(ProviderType), providerType) };
        }
    }
}
