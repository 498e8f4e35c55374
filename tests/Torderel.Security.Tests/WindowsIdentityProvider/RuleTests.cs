/*
 * Tests the Windows identity provider's sort and equality comparers and the distinct helpers on
 * AdUser and AdGroup. Every object is built in memory, so no directory server is needed. The sort
 * checks show that keys apply in dictionary order, with each key's own direction. The distinct
 * checks show which attribute each comparer uses to decide that two objects are the same.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.Comparer;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;
using Xunit;

namespace Torderel.Security.Tests.WindowsIdentityProvider
{
    /// <summary>
    /// Rules of the Windows identity provider that need no directory.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Two SIDs that differ only in their last part. Objects sharing one of them count as
        /// duplicates.
        /// </summary>
        private static readonly SecurityIdentifier SidA = new SecurityIdentifier("S-1-5-21-1-2-3-1105");
        private static readonly SecurityIdentifier SidB = new SecurityIdentifier("S-1-5-21-1-2-3-1106");

        [Fact]
        public void SortComparersUseTheKeysInOrderWithTheirDirections()
        {
            var users = new List<AdUser>
            {
                new AdUser { Surname = "Muster", Givenname = "Anna" },
                new AdUser { Surname = "klein", Givenname = "Bernd" },
                new AdUser { Surname = "Muster", Givenname = "Zoe" }
            };
            // "klein" sorts before "Muster", so sn is not compared by ordinal: in ordinal order
            // 'k' comes after 'M'. The two Muster entries tie, and givenName descending puts Zoe
            // before Anna.
            users.Sort(new ListAdUserSortComparer { Sortproperties = new Dictionary<string, SortDirection> { { "sn", SortDirection.Ascending }, { "givenName", SortDirection.Descending } } });
            Assert.Equal(new[] { "Bernd", "Zoe", "Anna" }, users.Select(user => user.Givenname));

            var groups = new List<AdGroup> { new AdGroup { Name = "b", GroupTypeInt = 2 }, new AdGroup { Name = "a", GroupTypeInt = 4 }, new AdGroup { Name = "c", GroupTypeInt = 2 } };
            // groupType descending puts 4 ("a") first. The two 2s tie and name ascending orders
            // them "b", "c".
            groups.Sort(new ListAdGroupSortComparer { SortProperties = new Dictionary<string, SortDirection> { { "groupType", SortDirection.Descending }, { "name", SortDirection.Ascending } } });
            Assert.Equal(new[] { "a", "b", "c" }, groups.Select(group => group.Name));
        }

        [Fact]
        public void EqualityComparersMakeGroupsAndMembersDistinct()
        {
            var user = new AdUser();
            user.AddGroups(new[] { new AdGroup { Name = "Staff", Sid = SidA }, new AdGroup { Name = "Staff again", Sid = SidA }, new AdGroup { Name = "Accounting", Sid = SidB } });
            // Duplicates by SID are removed and the first of each is kept, so "Staff again" is
            // dropped.
            user.GroupsDistinct();
            Assert.Equal(new[] { "Staff", "Accounting" }, user.Groups.Select(group => group.Name));

            var group = new AdGroup();
            group.SetMemberUsers(new List<AdUser> { new AdUser { Samaccountname = "amuster", Sid = SidA }, new AdUser { Samaccountname = "AMUSTER", Sid = SidA }, new AdUser { Samaccountname = "bklein", Sid = SidB } });
            // Members are made distinct by SID as well, so "AMUSTER" is dropped and "amuster" is
            // kept.
            group.MemberUsersDistinct();
            Assert.Equal(new[] { "amuster", "bklein" }, group.GetMemberUsers().Select(member => member.Samaccountname));

            // Text compares ignoring case, address lists by their values, a user without the value by its GUID.
            var groups = new[] { new AdGroup { Name = "Staff", Distinguishedname = "CN=Staff,DC=example,DC=com" }, new AdGroup { Name = "STAFF", Distinguishedname = "cn=Staff,dc=example,dc=com" } };
            // The two groups differ only in case for both attributes, so each comparer must return
            // a single group.
            foreach (var attribute in new[] { "name", "distinguishedName" })
            {
                Assert.Single(groups.Distinct(new ListAdGroupEqualComparer { AttributeToCompare = attribute }));
            }

            var guid = Guid.NewGuid();
            var users = new[] { new AdUser { Samaccountname = "amuster", Guid = guid }, new AdUser { Samaccountname = "AMuster", Guid = guid } };
            users[0].SetProxyAddresses(new object[] { "SMTP:anna.muster@example.com" });
            users[1].SetProxyAddresses(new object[] { "SMTP:anna.muster@example.com" });
            // The logon names differ only in case and the proxy addresses are equal. Neither user
            // has mail set, so the shared GUID makes them one.
            foreach (var attribute in new[] { "sAMAccountName", "proxyAddresses", "mail" })
            {
                Assert.Single(users.Distinct(new ListAdUserEqualComparer { AttributeToCompare = attribute }));
            }
        }
    }
}
