/*
 * Decides whether two groups are the same by one chosen attribute, for LINQ Distinct and similar
 * calls. Equals and GetHashCode both read AttributeToCompare, which must be set before use;
 * GetHashCode falls back to SID, then GUID, then name when the chosen value is missing.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.Comparer
{
	/// <summary>
	/// Custom comparer to compare two AdGroups by their properties.
	/// Can be used for LINQ and "distinct" extensions.
	/// </summary>
	[ExcludeFromCodeCoverage]
	internal class ListAdGroupEqualComparer : IEqualityComparer<AdGroup>
	{
		/// <summary>
		/// Equals matches this field exactly against its case labels; left as the empty default or
		/// set to any other name, Equals reports every pair as equal.
		/// </summary>
		protected internal string AttributeToCompare = "";

		/// <summary>
		/// Compare method.
		/// </summary>
		/// <param name="group1">Instance of AdGroup to compare</param>
		/// <param name="group2">Instance of AdGroup to compare</param>
		/// <returns>Returns true if the groups are equal otherwise false</returns>
		public bool Equals(AdGroup group1, AdGroup group2)
		{
			switch (AttributeToCompare)
			{
				// A pair where either side lacks the value counts as equal, because a branch
				// returns false only when both values exist and differ. SIDs are compared as their
				// binary forms, byte by byte.
				case "objectSid":
					if (group1.Sid != null && group2.Sid != null)
					{
						byte[] sid1 = new byte[group1.Sid.BinaryLength];
						byte[] sid2 = new byte[group2.Sid.BinaryLength];

						group1.Sid.GetBinaryForm(sid1, 0);
						group2.Sid.GetBinaryForm(sid2, 0);

						if (!sid1.SequenceEqual(sid2))
						{
							return false;
						}
					}
					break;

				case "objectGUID":
					if (group1.Guid != Guid.Empty && group2.Guid != Guid.Empty)
					{
						if (!group1.Guid.ToByteArray().SequenceEqual(group2.Guid.ToByteArray()))
						{
							return false;
						}
					}
					break;

				// Names compare ordinally and ignore case, so "Admins" and "ADMINS" are equal.
				case "name":
					if (group1.Name != null && group2.Name != null)
					{
						if (!group1.Name.Equals(group2.Name, StringComparison.OrdinalIgnoreCase))
						{
							return false;
						}
					}
					break;

				case "groupType":
					if (group1.GroupTypeInt != null && group2.GroupTypeInt != null)
					{
						if (group1.GroupTypeInt != group2.GroupTypeInt)
						{
							return false;
						}
					}
					break;

				case "distinguishedName":
					if (group1.Distinguishedname != null && group2.Distinguishedname != null)
					{
						if (!group1.Distinguishedname.Equals(group2.Distinguishedname, StringComparison.OrdinalIgnoreCase))
						{
							return false;
						}
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// GetHashCode method to calculate a hashvalue based on a property.
		/// </summary>
		/// <param name="obj">Instance of the AdGroup to compare</param>
		/// <returns>Returns the hashvalue</returns>
		public int GetHashCode(AdGroup obj)
		{
			if (obj == null)
			{
				return 0;
			}

			// This check ignores case, so "objectsid" also selects the SID hash here.
			if (string.Equals(AttributeToCompare, "objectSid", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Sid != null)
				{
					return obj.Sid.GetHashCode();
				}
			}

			if (string.Equals(AttributeToCompare, "objectGUID", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Guid != Guid.Empty)
				{
					return obj.Guid.GetHashCode();
				}
			}

			if (string.Equals(AttributeToCompare, "name", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Name != null)
				{
					return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
				}
			}

			if (string.Equals(AttributeToCompare, "groupType", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.GroupTypeInt != null)
				{
					return obj.GroupTypeInt.GetHashCode();
				}
			}

			if (string.Equals(AttributeToCompare, "distinguishedName", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Distinguishedname != null)
				{
					return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Distinguishedname);
				}
			}

			// This is the fallback when the selected attribute is unset or not recognised; for
			// example, comparing by name with a null Name hashes the SID instead.
			if (obj.Sid != null)
			{
				return obj.Sid.GetHashCode();
			}

			if (obj.Guid != Guid.Empty)
			{
				return obj.Guid.GetHashCode();
			}

			if (obj.Name != null)
			{
				return obj.Name.GetHashCode();
			}

			return 0;
		}
	}
}
