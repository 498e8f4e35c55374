/*
 * Holds one directory group's identity attributes and its member users and groups, and fills the
 * attributes from whichever query result type the caller has. Three loaders read the same
 * attributes: the SearchResult constructor, SetPropertiesSearchResultEntry for protocol-level
 * entries, and SetPropertiesDirectoryEntry for a bound entry limited to a requested name list.
 * Each loader sets a property only when the result carries that attribute, so properties absent
 * from a later result keep the values an earlier loader gave them. Member lists start empty, grow
 * through the internal add methods, and MemberUsersDistinct collapses users by SID using
 * ListAdUserEqualComparer.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Security;
using System.Security.Principal;

using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts
{
	public class AdGroup
	{
		/// <summary>
		/// These are the directory attribute names that the loaders and the Attributes enum use;
		/// MemberUsersDistinct passes Sid as the key that the user comparer matches.
		/// </summary>
		internal class AttributeNames
		{
			internal const string Name = "name";
			internal const string GroupType = "groupType";
			internal const string Distinguishedname = "distinguishedName";
			internal const string Sid = "objectSid";
			internal const string Description = "description";
			internal const string ObjectGuid = "objectGUID";
			internal const string Samaccountname = "sAMAccountName";
			internal const string IsDeleted = "isDeleted";
			internal const string Member = "member";
			internal const string MemberOf = "memberOf";
			internal const string PrimaryGroupToken = "primaryGroupToken";
		}
		/// <summary>
		/// The lists start empty rather than null, so the getters and add methods work on a group
		/// from either constructor before any member is loaded.
		/// </summary>
		private List<AdUser> memberUsers = new List<AdUser>();
		private List<AdGroup> memberGroups = new List<AdGroup>();
		
		public AdGroup()
		{
			
		}

		/// <summary>
		/// Walks each returned property name and copies the first value of the names it knows,
		/// ignoring all others. A null result or property collection throws instead of yielding a
		/// blank group.
		/// </summary>
		public AdGroup(SearchResult searchResult)
		{
			if (searchResult == null)
			{
				throw new ArgumentNullException("searchResult");
			}

			if (searchResult.Properties == null)
			{
				throw new ArgumentException("Properties");
			}


			if (searchResult.Properties.PropertyNames == null)
			{
				throw new ArgumentException("PropertyNames");
			}


			// Property names come back in lower case.
			foreach (string property in searchResult.Properties.PropertyNames)
			{
				switch (property)
				{
					case "description":
						// The Count check leaves the property untouched when the attribute came
						// back with no values, so it stays null, or Guid.Empty for Guid.
						if (searchResult.Properties["description"].Count > 0)
						{
							Description = (string)searchResult.Properties["description"][0];
						}

						break;

					case "grouptype":
						if (searchResult.Properties["groupType"].Count > 0)
						{
							GroupTypeInt = (int)searchResult.Properties["groupType"][0];
							// The int is reinterpreted as uint with its 32 bits kept, so a
							// negative value such as -1 becomes 4294967295 before the cast to
							// GroupType.
							GroupType = (GroupType)((uint)GroupTypeInt);
						}

						break;

					case "distinguishedname":
						if (searchResult.Properties["distinguishedName"].Count > 0)
						{
							Distinguishedname = (string)searchResult.Properties["distinguishedName"][0];
						}

						break;

					case "name":
						if (searchResult.Properties["name"].Count > 0)
						{
							Name = (string)searchResult.Properties["name"][0];
						}

						break;

					case "objectsid":
						if (searchResult.Properties["objectSid"].Count > 0)
						{
							byte[] sid = (byte[])searchResult.Properties["objectSid"][0];
							Sid = new SecurityIdentifier(sid, 0);
						}

						break;

					case "objectguid":
						if (searchResult.Properties["objectGUID"].Count > 0)
						{
							byte[] guid = (byte[])searchResult.Properties["objectGUID"][0];
							// Guid(byte[]) takes the 16 raw objectGUID bytes; this is the identity
							// that the objectGUID comparers test.
							Guid = new Guid(guid);
						}

						break;

					case "primarygrouptoken":
						if (searchResult.Properties["primaryGroupToken"].Count > 0)
						{
							// The value is converted through its text form, so any numeric type or
							// numeric string ends up as an int.
							PrimaryGroupToken = Convert.ToInt32(searchResult.Properties["primaryGroupToken"][0].ToString());
						}

						break;

					case "isdeleted":
						if (searchResult.Properties["isDeleted"].Count > 0)
						{
							IsDeleted = (bool?)searchResult.Properties["isDeleted"][0];
						}
						break;
				}
			}
		}

		public int? PrimaryGroupToken { get; internal set; }
		public string Name { get; set; }
		public int? GroupTypeInt { get; internal set; }
		public GroupType? GroupType { get; internal set; }
		public string Distinguishedname { get; internal set; }
		public bool? IsDeleted { get; internal set; }
		public SecurityIdentifier Sid { get; internal set; }
		public Guid Guid { get; internal set; }
		public string Description { get; set; }
		
		/// <summary>
		/// Returns the live list, not a copy, so changes the caller makes alter this group's
		/// members.
		/// </summary>
		public List<AdUser> GetMemberUsers()
		{
			return memberUsers;
		}
		
		/// <summary>
		/// Stores the caller's list itself, so later MemberUsersAdd calls show up in that list
		/// until MemberUsersDistinct replaces it.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		internal void SetMemberUsers(List<AdUser> values)
		{
			memberUsers = values;
		}
		
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		internal void MemberUsersAdd(AdUser value)
		{
			memberUsers.Add(value);
		}
		
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		internal void MemberUsersAddRange(List<AdUser> value)
		{
			memberUsers.AddRange(value);
		}

		/// <summary>
		/// Keeps the first user of each SID in the original order and assigns a new list, so a list
		/// handed over through SetMemberUsers or taken from GetMemberUsers is no longer the one
		/// held.
		/// </summary>
		internal void MemberUsersDistinct()
		{
			ActiveDirectory.Comparer.ListAdUserEqualComparer comparer = new ActiveDirectory.Comparer.ListAdUserEqualComparer
			{
				AttributeToCompare = AttributeNames.Sid
			};
			memberUsers = memberUsers.Distinct(comparer).ToList();
		}

		public List<AdGroup> GetMemberGroups()
		{
			return memberGroups;
		}

		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		internal void SetMemberGroups(List<AdGroup> values)
		{
			memberGroups = values;
		}

		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		internal void MemberGroupsAdd(AdGroup value)
		{
			memberGroups.Add(value);
		}

		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		internal void MemberGroupsAddRange(List<AdGroup> value)
		{
			memberGroups.AddRange(value);
		}

		/// <summary>
		/// Attribute names are matched case-insensitively, so "objectsid" and "objectSid" both
		/// reach the Sid branch; only the first value of each attribute is used.
		/// </summary>
		internal void SetPropertiesSearchResultEntry(List<string> properties, SearchResultEntry entry)
		{
			// A missing entry or attribute collection leaves the group as it was instead of
			// throwing.
			if (entry == null || entry.Attributes == null || entry.Attributes.Values == null)
			{
				return;
			}

			foreach (DirectoryAttribute attribute in entry.Attributes.Values)
			{
				if (attribute != null && attribute.Name != null)
				{
					string name = attribute.Name;
					if (string.Compare(name, AttributeNames.Description, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						Description = (string)attribute[0];
					}
					else if (string.Compare(name, AttributeNames.Sid, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						Type requestType = Type.GetType("System.Byte[]");
						if (requestType != null)
						{
							// GetValues with byte[] requests the raw binary value rather than the
							// string form that the indexer may return.
							byte[] sid = (byte[])attribute.GetValues(requestType)[0];
							Sid = new SecurityIdentifier(sid, 0);
						}
					}
					else if (string.Compare(name, AttributeNames.ObjectGuid, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						Type requestType = Type.GetType("System.Byte[]");
						if (requestType != null)
						{
							byte[] guid = (byte[])attribute.GetValues(requestType)[0];
							Guid = new System.Guid(guid);
						}
					}
					else if (string.Compare(name, AttributeNames.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						Name = (string)attribute[0];
					}
					else if (string.Compare(name, AttributeNames.GroupType, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						if (attribute[0] != null && Type.GetType("System.Byte[]") != null)
						{
							// Here groupType arrives as text and is parsed, so "8" gives 8; it
							// then gets the same uint reinterpretation as in the constructor.
							GroupTypeInt = Convert.ToInt32((string)attribute[0]);
							GroupType = (GroupType)((uint)GroupTypeInt);
						}
					}
					else if (string.Compare(name, AttributeNames.Distinguishedname, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						Distinguishedname = (string)attribute[0];
					}
					else if (string.Compare(name, AttributeNames.PrimaryGroupToken, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						if (attribute[0] != null)
						{
							PrimaryGroupToken = Convert.ToInt32(attribute[0].ToString());
						}
					}
					else if (string.Compare(name, AttributeNames.IsDeleted, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						// Convert.ToBoolean ignores case, so both TRUE and false parse; null or
						// empty text leaves IsDeleted null.
						string isDeletedString = (string)attribute[0];
						if (!string.IsNullOrEmpty(isDeletedString))
						{
							IsDeleted = Convert.ToBoolean(isDeletedString);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads only the names listed in properties, so an attribute that was not requested stays
		/// unset even if the entry holds it. Listed names outside the switch are skipped.
		/// </summary>
		internal void SetPropertiesDirectoryEntry(IEnumerable<string> properties, DirectoryEntry result)
		{
			foreach (string property in properties)
			{
				switch (property)
				{
					case AttributeNames.Description:
						if (result.Properties[AttributeNames.Description].Count > 0)
						{
							Description = (string)result.Properties[AttributeNames.Description][0];
						}

						break;

					case AttributeNames.GroupType:
						if (result.Properties[AttributeNames.GroupType].Count > 0)
						{
							GroupTypeInt = (int)result.Properties[AttributeNames.GroupType][0];
							GroupType = (GroupType)((uint)GroupTypeInt);
						}

						break;

					case AttributeNames.Distinguishedname:
						if (result.Properties[AttributeNames.Distinguishedname].Count > 0)
						{
							Distinguishedname = (string)result.Properties[AttributeNames.Distinguishedname][0];
						}

						break;

					case AttributeNames.Name:
						if (result.Properties[AttributeNames.Name].Count > 0)
						{
							Name = (string)result.Properties[AttributeNames.Name][0];
						}

						break;

					case AttributeNames.PrimaryGroupToken:
						if (result.Properties[AttributeNames.PrimaryGroupToken].Count > 0)
						{
							PrimaryGroupToken = Convert.ToInt32(result.Properties[AttributeNames.PrimaryGroupToken][0].ToString());
						}

						break;

					case AttributeNames.Sid:
						if (result.Properties[AttributeNames.Sid].Count > 0)
						{
							byte[] sid = (byte[])result.Properties[AttributeNames.Sid][0];
							Sid = new SecurityIdentifier(sid, 0);
						}

						break;

					case AttributeNames.ObjectGuid:
						if (result.Properties[AttributeNames.ObjectGuid].Count > 0)
						{
							byte[] guid = (byte[])result.Properties[AttributeNames.ObjectGuid][0];
							Guid = new Guid(guid);
						}

						break;

					case AttributeNames.IsDeleted:
						if (result.Properties[AttributeNames.IsDeleted].Count > 0)
						{
							IsDeleted = (bool?)result.Properties[AttributeNames.IsDeleted][0];
						}
						break;
				}
			}
		}

		/// <summary>
		/// Bits combine to select attributes, and StringValue gives each one its directory name;
		/// for example, Sid | Name = 6. All sets every bit of a positive int, so it includes every
		/// listed flag.
		/// </summary>
		[Flags]
		public enum Attributes
		{
			None = 0,
			[StringValue(AttributeNames.ObjectGuid)] ObjectGuid = 1,
			[StringValue(AttributeNames.Sid)] Sid = 2,
			[StringValue(AttributeNames.Name)] Name = 4,
			[StringValue(AttributeNames.Distinguishedname)] DistinguishedName = 8,
			[StringValue(AttributeNames.Description)] Description = 16,
			[StringValue(AttributeNames.GroupType)] GroupType = 32,
			[StringValue(AttributeNames.Member)] Member = 64,
			[StringValue(AttributeNames.IsDeleted)] IsDeleted = 128,
			[StringValue(AttributeNames.PrimaryGroupToken)] PrimaryGroupToken = 256,
			All = int.MaxValue
		}
	}
}
