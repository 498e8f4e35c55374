/*
 * Orders groups by a set of attributes, each with its own direction, for List.Sort and LINQ
 * ordering. Compare walks SortProperties in the dictionary's enumeration order and returns the
 * first non-zero comparison, negated for Descending; SortProperties must be set before use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices;

using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.Comparer
{
	/// <summary>
	/// Custom comparer to sort two AdGroups by their properties.
	/// Can be used for LINQ and "Sort" methods.
	/// </summary>
	[ExcludeFromCodeCoverage]
	internal class ListAdGroupSortComparer : IComparer<AdGroup>
	{
		protected internal Dictionary<string, SortDirection> SortProperties;

		/// <summary>
		/// Compare method.
		/// </summary>
		/// <param name="group1">First instance of AdGroup to compare</param>
		/// <param name="group2">Second instance of AdGroup to compare</param>
		/// <returns>Returns an integer for sorting</returns>
		public int Compare(AdGroup group1, AdGroup group2)
		{
			int result = 0;

			// A null on either side reports a tie, rather than ordering nulls first or last.
			if (group1 == null || group2 == null)
			{
				return result;
			}

			foreach (KeyValuePair<string, SortDirection> property in SortProperties)
			{
				switch (property.Key)
				{
					case "name":
						// If either value is missing, result keeps its previous value, which is 0
						// here because any non-zero result has already returned.
						if (group1.Name != null && group2.Name != null)
						{
							result = string.Compare(group1.Name, group2.Name, StringComparison.OrdinalIgnoreCase);
						}
						break;

					case "distinguishedName":
						if (group1.Distinguishedname != null && group2.Distinguishedname != null)
						{
							result = string.Compare(group1.Distinguishedname, group2.Distinguishedname, StringComparison.OrdinalIgnoreCase);
						}
						break;

					case "groupType":
						if (group1.GroupTypeInt != null && group2.GroupTypeInt != null)
						{
							if (group1.GroupTypeInt < group2.GroupTypeInt)
							{
								result = -1;
							}
							else if (group1.GroupTypeInt > group2.GroupTypeInt)
							{
								result = 1;
							}
							else
							{
								result = 0;
							}
						}
						break;

					case "primaryGroupToken":
						if (group1.PrimaryGroupToken != null && group2.PrimaryGroupToken != null)
						{
							if (group1.PrimaryGroupToken < group2.PrimaryGroupToken)
							{
								result = -1;
							}
							else if (group1.PrimaryGroupToken > group2.PrimaryGroupToken)
							{
								result = 1;
							}
							else
							{
								result = 0;
							}
						}
						break;

					default:
						result = 0;
						break;
				}

				// Example: keys are name Ascending, then groupType Descending. "Admins" and
				// "admins" tie on name, and groupType 2 against 4 gives -1, which is flipped to 1,
				// so the second group sorts first.
				if (result != 0)
				{
					if (property.Value.ToString() == "Descending")
					{
						result *= -1;
					}

					return result;
				}
			}

			return result;
		}
	}
}
