/*
 * Reads the directory the way IdentityManagement.Presentation does. The tests get the provider
 * through GetInstance, cast it to IAdIdentityProvider, and pass the SlapdDirectory fixture's
 * credential, whose Domain holds the server's host and port. The tests cover listing containers
 * and organisation units, finding a user by logon name, querying users by filter across nested
 * containers, and reading a group by its DN.
 */
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Net;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter;
using Xunit;
using Provider = Torderel.Security.IdentityManagement.WindowsIdentityProvider.WindowsIdentityProvider;

namespace Torderel.Security.Tests.WindowsIdentityProvider
{
    /// <summary>
    /// Directory reads of the provider as IdentityManagement.Presentation makes them (GetInstance, cast to IAdIdentityProvider), answered
    /// by the slapd replacement of stubs/ldap.
    /// </summary>
    public class DirectoryReadTests : IClassFixture<SlapdDirectory>
    {
        /// <summary>
        /// A field initializer, so GetInstance is called once for each test instance.
        /// </summary>
        private readonly IAdIdentityProvider provider = (IAdIdentityProvider)Provider.GetInstance();
        private readonly NetworkCredential credential;

        public DirectoryReadTests(SlapdDirectory directory)
        {
            credential = directory.Credential;
        }

        [Fact]
        public void ContainersOneLevelAndOrganisationUnitsOfTheWholeTree()
        {
            // IdentityManagement.Presentation cuts "LDAP://" + the endpoint and the slash from each path.
            var prefix = ("LDAP://" + credential.Domain + "/").Length;
            Assert.Equal(new[] { "cn=Computers,dc=example,dc=com", "cn=Users,dc=example,dc=com" },
                provider.GetContainers(credential).Objects.Select(path => path.Substring(prefix)).OrderBy(dn => dn));
            Assert.Equal(new[] { "ou=Berlin,ou=Staff,dc=example,dc=com", "ou=Staff,dc=example,dc=com" },
                provider.GetOrganisationUnits(false, credential).Objects.Select(path => path.Substring(prefix)).OrderBy(dn => dn));
        }

        [Fact]
        public void UserByLogonNameWithNamesContainerAndGroups()
        {
            // Flags combine with |, so only these attributes are requested. MemberOf fills Groups
            // and DistinguishedName fills UserDn.
            var attributes = AdUser.Attributes.SamAccountName | AdUser.Attributes.GivenName | AdUser.Attributes.Surname
                | AdUser.Attributes.DisplayName | AdUser.Attributes.EmailAddress | AdUser.Attributes.MemberOf | AdUser.Attributes.DistinguishedName;
            var user = provider.GetAdUser("amuster", attributes, credential);

            // Container is expected to be UserDn without its first component, keeping the
            // upper-case CN=/OU=/DC= spelling that the server returns.
            Assert.Equal(new[] { "amuster", "Anna", "Muster", "Anna Muster", "anna.muster@example.com", "CN=Anna Muster,OU=Staff,DC=example,DC=com", "OU=Staff,DC=example,DC=com" },
                new[] { user.Samaccountname, user.Givenname, user.Surname, user.Displayname, user.Emailaddress, user.UserDn, user.Container });
            // The groups are compared without sorting, so their order must match the order the
            // provider returns.
            Assert.Equal(new[] { "CN=Staff,CN=Users,DC=example,DC=com", "CN=Accounting,CN=Users,DC=example,DC=com" },
                user.Groups.Select(group => group.Distinguishedname));
            // The logon name is escaped: * is no wildcard.
            Assert.Null(provider.GetAdUser("amust*", attributes, credential));
        }

        [Fact]
        public void UsersByFilterExpressionOnceFromContainersInsideEachOtherWithoutLoadingTheirSids()
        {
            // Keys are the Domain plus "/" plus a DN. Berlin lies inside Staff, which is searched
            // as a subtree, so bklein is reachable through both entries but must appear only once.
            var containers = new Dictionary<string, SearchScope> { { credential.Domain + "/ou=Staff,dc=example,dc=com", SearchScope.Subtree },
                { credential.Domain + "/ou=Berlin,ou=Staff,dc=example,dc=com", SearchScope.OneLevel } };
            var users = provider.GetAdUsers(new LdapFilterExpression(AdUser.Attributes.MemberOf, "CN=Staff,CN=Users,DC=example,DC=com"), 0, null,
                AdUser.Attributes.SamAccountName | AdUser.Attributes.ParentContainer, containers, credential);

            // With ParentContainer requested, Container holds each user's parent DN.
            Assert.Equal(new[] { "amuster OU=Staff,DC=example,DC=com", "bklein OU=Berlin,OU=Staff,DC=example,DC=com" },
                users.Objects.Select(user => user.Samaccountname + " " + user.Container).OrderBy(user => user));
        }

        [Fact]
        public void GroupByDistinguishedNameAlsoGetsItsDn()
        {
            // Only Name and Description are requested, but Distinguishedname is still expected to
            // be filled.
            var group = provider.GetAdGroup("CN=Staff,CN=Users,DC=example,DC=com", AdGroup.Attributes.Name | AdGroup.Attributes.Description, credential);

            Assert.Equal(new[] { "Staff", "All staff", "CN=Staff,CN=Users,DC=example,DC=com" }, new[] { group.Name, group.Description, group.Distinguishedname });
        }
    }
}
