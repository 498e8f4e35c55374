/*
 * Stand-in for the IAM server's IAM manager, its part for the identity lists: the accounts (base
 * identities) at the identity providers, the data-centre users among them and the administration
 * history, held in memory, seeded from the data file's IdentityLists section; and new TORDEREL
 * identities. (Its groups and identity parts are the other files of the partial class.)
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Torderel.Framework.EventModel;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Messages;

namespace Torderel.Security.IamServer
{
    public partial class IamManager
    {
        private static readonly string[] AccountProperties = { "Identifier", "LinkedTo", "Active", "Provisionally" };

        /// <summary>
        /// Each Provider element's accounts; their XML attributes other than the account's properties
        /// are its identity attributes.
        /// </summary>
        private readonly List<BaseIdentity> accounts = IamServerData.Section("IdentityLists").Elements("Provider").SelectMany(provider => provider.Elements("BaseIdentity").Select(element =>
        {
            var account = new BaseIdentity
            {
                Identifier = (string)element.Attribute("Identifier"),
                LinkedTo = (string)element.Attribute("LinkedTo"),
                IamIdentityState = (bool?)element.Attribute("Active") ?? false,
                Provisionally = (bool?)element.Attribute("Provisionally") ?? false,
                ProviderIdentifier = new ProviderIdentifier { ProviderType = (ProviderType)Enum.Parse(typeof(ProviderType), (string)provider.Attribute("Type")), ProviderEndpoint = (string)provider.Attribute("Endpoint") }
            };
            account.IdentityAttributes.AddRange(element.Attributes().Where(a => !AccountProperties.Contains(a.Name.LocalName)).Select(a => new IdentityAttribute { Name = a.Name.LocalName, Value = a.Value }));
            return account;
        })).ToList();

        public void AddTorderelIdentity(TorderelIdentity torderelIdentity)
        {
            torderelIdentity.Identifier = Guid.NewGuid().ToString();
            ((IdentityManager)this.IdentityService).Add(torderelIdentity);
            this.TorderelIdentitiesChanged?.Invoke(this, new DataEventArgs<IList<string>>(new[] { torderelIdentity.Identifier }));
        }

        public IList<BaseIdentity> GetBaseIdentities(IdentityProviderInfo providerInfo)
        {
            return this.accounts.Where(account => account.ProviderIdentifier.ProviderType == providerInfo.ProviderIdentifier.ProviderType).ToList();
        }

        /// <summary>
        /// A new account gets the number after the highest numeric identifier.
        /// </summary>
        public void SaveBaseIdentity(BaseIdentity baseIdentity)
        {
            if (baseIdentity.Identifier == null)
            {
                int number;
                baseIdentity.Identifier = (this.accounts.Max(account => int.TryParse(account.Identifier, out number) ? number : 0) + 1).ToString();
                this.accounts.Add(baseIdentity);
                return;
            }
            var stored = this.accounts.Single(account => IsSame(account, baseIdentity));
            baseIdentity.IdentityAttributes.ForEach(attribute => stored.IdentityAttributes[attribute.Name, true].Value = attribute.Value);
        }

        public void DeleteBaseIdentity(BaseIdentity baseIdentity)
        {
            this.accounts.RemoveAll(account => IsSame(account, baseIdentity));
        }

        /// <summary>
        /// A data-centre user is linked by the GUID of a TORDEREL identity (LinkedTo); the example's
        /// identities are named by their users, so its attribute LinkedIdentity names the identity.
        /// </summary>
        public DataCenterBaseIdentitiesData GetDataCenterBaseIdentities()
        {
            var users = this.accounts.Where(account => account.ProviderIdentifier.ProviderType == ProviderType.DataCenter).ToList();
            return new DataCenterBaseIdentitiesData
            {
                BaseIdentities = users,
                TorderelUserDisplayNamesWithLinkedDataCenterUser = users.Where(user => !string.IsNullOrEmpty(user.LinkedTo)).ToDictionary(user => Guid.Parse(user.LinkedTo), user =>
                {
                    var identity = this.IdentityService.GetTorderelIdentity(new TorderelIdentityRequest { TorderelIdentityIdentifier = user.GetStringValue("LinkedIdentity") }).TorderelIdentity;
                    return identity.Givenname + " " + identity.Surname;
                })
            };
        }

        /// <summary>
        /// The Entry elements as the rows of one table, with German column names.
        /// </summary>
        public DataSet GetHistoryEntries()
        {
            var table = new DataTable("Protokoll");
            table.Columns.Add("Zeitpunkt", typeof(DateTime));
            table.Columns.Add("Benutzer");
            table.Columns.Add("Aktion");
            table.Columns.Add("Objekt");
            table.Columns.Add("Beschreibung");
            foreach (var entry in IamServerData.Section("IdentityLists").Elements("Entry"))
            {
                table.Rows.Add((DateTime)entry.Attribute("At"), (string)entry.Attribute("By"), (string)entry.Attribute("Action"), (string)entry.Attribute("Object"), (string)entry.Attribute("Description"));
            }
            var history = new DataSet("History");
            history.Tables.Add(table);
            return history;
        }

        private static bool IsSame(BaseIdentity one, BaseIdentity other)
        {
            return one.Identifier == other.Identifier && one.ProviderIdentifier.ProviderType == other.ProviderIdentifier.ProviderType;
        }
    }
}
