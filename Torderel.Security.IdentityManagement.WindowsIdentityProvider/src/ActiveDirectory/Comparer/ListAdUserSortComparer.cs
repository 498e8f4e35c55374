/*
 * Orders AdUser objects by a caller-supplied list of attributes, for use with list sorting APIs
 * that take an IComparer. Sortproperties maps attribute keys to a SortDirection. Compare walks the
 * entries in the dictionary's enumeration order, and the first key whose values differ decides the
 * result, so later keys only break ties. Strings are compared case-insensitively by ordinal,
 * pwdLastSet with the relational operators, and the three flags with false before true.
 * Sortproperties must be assigned before the first Compare, because enumerating a null dictionary
 * throws.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Diagnostics.CodeAnalysis;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.Comparer
{
    /// <inheritdoc cref="IComparer{T}"/>
    [ExcludeFromCodeCoverage]
    internal class ListAdUserSortComparer : IComparer<AdUser>
    {
        #region Fields

        /// <summary>
        /// Maps each attribute key to a direction, and entries earlier in enumeration take
        /// priority. Keys the switch in Compare does not match add nothing to the ordering.
        /// </summary>
        protected internal Dictionary<string, SortDirection> Sortproperties;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Compares two AdUser objects and returns a value indicating whether one is less than, equal to, or greater than the other.
        /// </summary>
        public int Compare(AdUser user1, AdUser user2)
        {
            // This is 0 at the top of every pass, because any non-zero value returns at once. A
            // key skipped for nulls therefore counts as a tie.
            int result = 0;

            // sort order not defined
            if ((user1 == null) || (user2 == null))
            {
                // A null user ties with everything, including a non-null user, so nulls keep no
                // fixed place in a sorted list.
                return result;
            }

            // for all sort items
            foreach (var sort in Sortproperties)
            {
                // case sort attribute
                switch (sort.Key)
                {
                    // password last set
                    case "pwdLastSet":
                        // If either side has no value, this key is treated as a tie and the next
                        // sort entry decides.
                        if (user1.Lastpasswordset != null && user2.Lastpasswordset != null)
                        {
                            // When ascending, the smaller value comes first.
                            if (user1.Lastpasswordset < user2.Lastpasswordset)
                            {
                                result = -1; // -1
                            }
                            else if (user1.Lastpasswordset > user2.Lastpasswordset)
                            {
                                result = 1; // +1
                            }
                            else
                            {
                                result = 0;
                            }
                        }
                        break;

                    // login name
                    case "sAMAccountName":
                        if (user1.Samaccountname != null && user2.Samaccountname != null)
                        {
                            // The comparison is ordinal and ignores case: characters are compared
                            // by code after case folding, not by culture rules, so "b" and "B"
                            // tie. String.Compare may return any negative or positive number, not
                            // only -1 or 1.
                            result = String.Compare(user1.Samaccountname, user2.Samaccountname, StringComparison.OrdinalIgnoreCase);
                        }
                        break;

                    // mailbox database
                    case "homeMDB":
                        if (user1.MailBoxDatabaseName != null && user2.MailBoxDatabaseName != null)
                        {
                            // homeMDB and msExchHomeServerName are the same spellings as in
                            // MailBoxConstants, but here they select AdUser properties that are
                            // already loaded.
                            result = String.Compare(user1.MailBoxDatabaseName, user2.MailBoxDatabaseName, StringComparison.OrdinalIgnoreCase);
                        }
                        break;

                    // mailbox server
                    case "msExchHomeServerName":
                        if (user1.ExchangeServerName != null && user2.ExchangeServerName != null)
                        {
                            result = String.Compare(user1.ExchangeServerName, user2.ExchangeServerName, StringComparison.OrdinalIgnoreCase);
                        }
                        break;

                    // given name
                    case "givenName":
                        if (user1.Givenname != null && user2.Givenname != null)
                        {
                            result = String.Compare(user1.Givenname, user2.Givenname, StringComparison.OrdinalIgnoreCase);
                        }
                        break;

                    // telephone
                    case "telephoneNumber":
                        if (user1.Voicetelephonenumber != null && user2.Voicetelephonenumber != null)
                        {
                            result = String.Compare(user1.Voicetelephonenumber, user2.Voicetelephonenumber, StringComparison.OrdinalIgnoreCase);
                        }
                        break;

                    // email
                    case "mail":
                        if (user1.Emailaddress != null && user2.Emailaddress != null)
                        {
                            result = String.Compare(user1.Emailaddress, user2.Emailaddress, StringComparison.OrdinalIgnoreCase);
                        }
                        break;

                    // name
                    case "sn":
                        if (user1.Surname != null && user2.Surname != null)
                        {
                            result = String.Compare(user1.Surname, user2.Surname, StringComparison.OrdinalIgnoreCase);
                        }
                        break;

                    // display name
                    case "displayName":
                        if (user1.Displayname != null && user2.Displayname != null)
                        {
                            result = String.Compare(user1.Displayname, user2.Displayname, StringComparison.OrdinalIgnoreCase);
                        }
                        break;

                    // cust attribute Enabled
                    case "Enabled":
                        // Enabled is cast to bool only after both null checks, so the casts cannot
                        // meet a null. When ascending, disabled users come before enabled ones.
                        if (user1.Enabled != null && user2.Enabled != null)
                        {
                            // user1 <Enabled=false> AND user2 <Enabled=true>?
                            if (!(bool) user1.Enabled && (bool) user2.Enabled)
                            {
                                result = -1; // -1
                            }
                            // user1 <Enabled=true> AND user2 <Enabled=false>?
                            else if ((bool) user1.Enabled && !(bool) user2.Enabled)
                            {
                                result = 1; // +1
                            }
                            else
                            {
                                result = 0;
                            }
                        }
                        break;

                    // cust attribute PasswordNeverExpires
                    case "PasswordNeverExpires":
                        // This follows the same pattern as Enabled: when ascending, users whose
                        // password can expire come before those whose password never expires.
                        if (user1.PasswordNeverExpires != null && user2.PasswordNeverExpires != null)
                        {
                            // user1 <PasswordNeverExpires=false> AND user2 <PasswordNeverExpires=true>?
                            if (!(bool) user1.PasswordNeverExpires && (bool) user2.PasswordNeverExpires)
                            {
                                result = -1; // -1
                            }
                            // user1 <PasswordNeverExpires=true> AND user2 <PasswordNeverExpires=false>?
                            else if ((bool) user1.PasswordNeverExpires && !(bool) user2.PasswordNeverExpires)
                            {
                                result = 1; // +1
                            }
                            else
                            {
                                result = 0;
                            }
                        }
                        break;

                    // cust attribute UserCannotChangePassword
                    case "UserCannotChangePassword":
                        // When ascending, users who may change their password come ahead of those
                        // who cannot.
                        if (user1.Usercannotchangepassword != null && user2.Usercannotchangepassword != null)
                        {
                            // user1 <UserCannotChangePassword=false> AND user2 <UserCannotChangePassword=true>?
                            if (!(bool)user1.Usercannotchangepassword && (bool)user2.Usercannotchangepassword)
                            {
                                result = -1; // -1
                            }
                            // user1 <UserCannotChangePassword=true> AND user2 <UserCannotChangePassword=false>?
                            else if ((bool)user1.Usercannotchangepassword && !(bool)user2.Usercannotchangepassword)
                            {
                                result = 1; // +1
                            }
                            else
                            {
                                result = 0;
                            }
                        }
                        break;

                    // Any key not listed above ties and passes control to the next entry. This
                    // includes a differently cased spelling such as "SN", since the switch matches
                    // text exactly.
                    default:
                        result = 0;
                        break;
                }

                // order decided by this sort item
                if (result != 0)
                {
                    // change result sign
                    if (sort.Value == SortDirection.Descending)
                    {
                        // Descending flips the sign. Example: entries {sn: Ascending, givenName:
                        // Descending}, both surnames "X", given names "A" for user1 and "B" for
                        // user2. sn gives 0 and givenName gives a negative number, which the flip
                        // makes positive, so user2 with "B" sorts first.
                        result *= -1;
                    }
                    // end for loop
                    return result;
                }
            }
            // return result
            return result;
        }

        #endregion
    }
}
