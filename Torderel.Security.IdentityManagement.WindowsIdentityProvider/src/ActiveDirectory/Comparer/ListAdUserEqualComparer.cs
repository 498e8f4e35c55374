/*
 * Decides whether two users are the same by one chosen attribute, for LINQ Distinct such as
 * AdGroup.MemberUsersDistinct, which picks objectSid. Equals and GetHashCode both read
 * AttributeToCompare; Equals needs the exact case-label spelling, while GetHashCode falls back to
 * GUID, then SID, then sAMAccountName when the chosen value is missing.
 */
using System.Collections.Generic;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.Comparer
{
	/// <summary>
	/// Custom comparer to compare two AdUsers by their properties.
	/// Can be used for LINQ and "distinct" extensions.
	/// </summary>
	[ExcludeFromCodeCoverage]
	internal class ListAdUserEqualComparer : IEqualityComparer<AdUser>
	{
		/// <summary>
		/// Left as the empty default or set to a name not in the switch, Equals treats every pair
		/// as equal.
		/// </summary>
		protected internal string AttributeToCompare = "";

		/// <summary>
		/// Compare method.
		/// </summary>
		/// <param name="user1">Instance of AdUser to compare</param>
		/// <param name="user2">Instance of AdUser to compare</param>
		/// <returns>Returns true if the users are equal otherwise false</returns>
		public bool Equals(AdUser user1, AdUser user2)
		{
			// Every branch returns false only when both users carry the value and the values
			// differ, so a user lacking the attribute equals any other user under that key.
			switch (AttributeToCompare)
			{
				case "sAMAccountName":
					// Text attributes compare ordinally and ignore case, so "User1" and "USER1"
					// match.
					if (user1.Samaccountname != null && user2.Samaccountname != null)
					{
						if (string.Compare(user1.Samaccountname, user2.Samaccountname, StringComparison.OrdinalIgnoreCase) != 0)
						{
							return false;
						}
					}
					break;

				case "sn":
					if (user1.Surname != null && user2.Surname != null)
					{
						if (string.Compare(user1.Surname, user2.Surname, StringComparison.OrdinalIgnoreCase) != 0)
						{
							return false;
						}
					}
					break;

				case "displayName":
					if (user1.Displayname != null && user2.Displayname != null)
					{
						if (string.Compare(user1.Displayname, user2.Displayname, StringComparison.OrdinalIgnoreCase) != 0)
						{
							return false;
						}
					}
					break;

				case "objectGUID":
					if (user1.Guid != Guid.Empty && user2.Guid != Guid.Empty)
					{
						if (!user1.Guid.ToByteArray().SequenceEqual(user2.Guid.ToByteArray()))
						{
							return false;
						}
					}
					break;

				case "objectSid":
					if (user1.Sid != null && user2.Sid != null)
					{
						// Each SID is copied into a buffer of its own binary length so the raw
						// bytes can be compared in order; SIDs of different lengths are unequal.
						byte[] sid1 = new byte[user1.Sid.BinaryLength];
						byte[] sid2 = new byte[user2.Sid.BinaryLength];
						user1.Sid.GetBinaryForm(sid1, 0);
						user2.Sid.GetBinaryForm(sid2, 0);

						if (!sid1.SequenceEqual(sid2))
						{
							return false;
						}
					}
					break;

				case "mail":
					if (user1.Emailaddress != null && user2.Emailaddress != null)
					{
						if (string.Compare(user1.Emailaddress, user2.Emailaddress, StringComparison.OrdinalIgnoreCase) != 0)
						{
							return false;
						}
					}
					break;

				case "givenName":
					if (user1.Givenname != null && user2.Givenname != null)
					{
						if (string.Compare(user1.Givenname, user2.Givenname, StringComparison.OrdinalIgnoreCase) != 0)
						{
							return false;
						}
					}
					break;

				case "proxyAddresses":
					// Proxy addresses compare by position: the lengths must match and each pair
					// must match ignoring case, so [a, B] equals [A, b] but [a, b] does not equal
					// [b, a].
					if (user1.GetProxyAddresses() != null && user2.GetProxyAddresses() != null)
					{
						if (user1.GetProxyAddresses().Length != user2.GetProxyAddresses().Length)
						{
							return false;
						}

						if (user1.GetProxyAddresses().Where((t, i) => string.Compare(t.ToString(), user2.GetProxyAddresses()[i].ToString(), StringComparison.OrdinalIgnoreCase) != 0).Any())
						{
							return false;
						}
					}
					break;

				case "telephoneNumber":
					if (user1.Voicetelephonenumber != null && user2.Voicetelephonenumber != null)
					{
						if (string.Compare(user1.Voicetelephonenumber, user2.Voicetelephonenumber, StringComparison.OrdinalIgnoreCase) != 0)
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
		/// <param name="obj">Instance of the AdUser to compare</param>
		/// <returns>Returns the hashvalue</returns>
		public int GetHashCode(AdUser obj)
		{
			if (obj == null)
			{
				return 0;
			}

			// Attribute names are matched ignoring case here, so "samaccountname" still selects
			// this branch.
			if (string.Equals(AttributeToCompare, "sAMAccountName", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Samaccountname != null)
				{
					return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Samaccountname);
				}
			}

			if (string.Equals(AttributeToCompare, "sn", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Surname != null)
				{
					return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Surname);
				}
			}

			if (string.Equals(AttributeToCompare, "displayName", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Displayname != null)
				{
					return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Displayname);
				}
			}

			if (string.Equals(AttributeToCompare, "objectGUID", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Guid != Guid.Empty)
				{
					// Hashes the hex text of the GUID bytes, so two users with equal GUIDs get
					// equal hashes.
					return BitConverter.ToString(obj.Guid.ToByteArray()).GetHashCode();
				}
			}

			if (string.Equals(AttributeToCompare, "objectSid", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Sid != null)
				{
					return obj.Sid.GetHashCode();
				}
			}

			if (string.Equals(AttributeToCompare, "mail", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Emailaddress != null)
				{
					return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Emailaddress);
				}
			}

			if (string.Equals(AttributeToCompare, "givenName", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Givenname != null)
				{
					return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Givenname);
				}
			}

			if (string.Equals(AttributeToCompare, "proxyAddresses", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.GetProxyAddresses() != null)
				{
					return StringComparer.OrdinalIgnoreCase.GetHashCode(string.Join("\n", obj.GetProxyAddresses()));
				}
			}

			if (string.Equals(AttributeToCompare, "telephoneNumber", StringComparison.OrdinalIgnoreCase))
			{
				if (obj.Voicetelephonenumber != null)
				{
					return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Voicetelephonenumber);
				}
			}

			// Example: when comparing by mail for a user without an address, a set GUID decides
			// the hash; a user with no GUID, SID or account name hashes to 0.
			if (obj.Guid != Guid.Empty)
			{
				return obj.Guid.GetHashCode();
			}

			if (obj.Sid != null)
			{
				return obj.Sid.GetHashCode();
			}

			if (obj.Samaccountname != null)
			{
				return obj.Samaccountname.GetHashCode();
			}

			return 0;
		}
	}
}
