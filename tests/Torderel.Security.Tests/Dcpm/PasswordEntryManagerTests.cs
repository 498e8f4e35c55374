/*
 * Exercises PasswordEntryManager against SqlServerReplacement. Build disposes any previous host
 * and starts a DcpmHost on the same server for the given user and mode. It then creates the
 * manager in the root work item, so a test can switch users while the stored rows stay. Assertions
 * check result categories, message ids and exceptions. RowCount and raw SQL read the table
 * directly to see what really was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.Dcpm;
using Torderel.Security.Dcpm.Exceptions;
using Xunit;

namespace Torderel.Security.Tests.Dcpm
{
    public sealed class PasswordEntryManagerTests : IDisposable
    {
        /// <summary>
        /// Table that raw SQL statements read and change behind the manager's back.
        /// </summary>
        private const string Table = "[TORDEREL].[u_iam_rz_passwords]";
        /// <summary>
        /// One database per test instance; it outlives every host that Build creates.
        /// </summary>
        private readonly SqlServerReplacement server = new SqlServerReplacement();
        private DcpmHost host;

        [Fact]
        public void CreatesReadsUpdatesAndDeletesEncryptedEntries()
        {
            PasswordEntryManager manager = Build("anna", false);

            Assert.Equal(ResultCategoryTypes.Success, manager.CreatePasswordEntry(new PasswordEntry(1234, "ABC1234", "Erster")).ResultCategory);
            Assert.Equal(new PasswordEntry(1234, "ABC1234", "Erster"), manager.ReadPasswordEntry(1234).PasswordEntry);

            // An update may change the key: afterwards the entry is found under 4321 and no longer
            // under 1234.
            Assert.Equal(ResultCategoryTypes.Success, manager.UpdatePasswordEntry(1234, new PasswordEntry(4321, "NEU0000", "Zweiter")).ResultCategory);
            Assert.Equal("NEU0000", manager.ReadPasswordEntry(4321).PasswordEntry.ConsultantNumberPassword);
            Assert.Equal(ResultCategoryTypes.Failure, manager.ReadPasswordEntry(1234).Result.ResultCategory);
            byte[] data = (byte[])server.Execute("SELECT [data] FROM " + Table + " WHERE [consultantId] = @id", "@id", 4321);
            // The stored data column must not contain the password as UTF-8 text.
            Assert.DoesNotContain("NEU0000", Encoding.UTF8.GetString(data));

            Assert.Equal(ResultCategoryTypes.Success, manager.DeletePasswordEntry(4321).ResultCategory);
            // Deleting an entry that is already gone fails.
            Assert.Equal(ResultCategoryTypes.Failure, manager.DeletePasswordEntry(4321).ResultCategory);
            Assert.Equal(0, RowCount());
        }

        [Fact]
        public void BulkCreateStoresAllEntriesOrNone()
        {
            PasswordEntryManager manager = Build("anna", false);
            List<int> added = new List<int>();
            manager.PasswordEntryAdded += (sender, e) => added.Add(e.ConsultantNumber);
            // Edge values that must be accepted: number 9999999 and a 255-character comment.
            PasswordEntry[] entries = { new PasswordEntry(1234, "ABC1234", "Erster"), new PasswordEntry(9999999, "XYZ9876", new string('x', 255)) };

            Assert.Equal(ResultCategoryTypes.Success, manager.CreatePasswordEntries(entries).ResultCategory);
            // The batch holds a new entry and a duplicate of 1234; it fails, 4321 is not stored
            // and no event is raised for it.
            Assert.Equal(ResultCategoryTypes.Failure, manager.CreatePasswordEntries(new[] { new PasswordEntry(4321, "NEU0000", null), entries[0] }).ResultCategory);

            Assert.Equal(new[] { 1234, 9999999 }, added);
            Assert.Equal(new[] { 1234, 9999999 }, manager.GetAllPasswordEntries().PasswordEntries.Select(e => e.ConsultantNumber).OrderBy(n => n));
        }

        /// <summary>
        /// Each row breaks one rule. Numbers 999 and 10000000 fall outside the accepted 1000 to
        /// 9999999, and passwords of six and eight characters bracket the accepted seven. Lower
        /// case is rejected, a single blank counts as empty, and a 256-character comment exceeds
        /// the accepted 255.
        /// </summary>
        [Theory]
        [InlineData(999, "ABC1234", 0, InvalidPasswordEntryReason.ConsultantNumberTooShort)]
        [InlineData(10000000, "ABC1234", 0, InvalidPasswordEntryReason.ConsultantNumberTooLong)]
        [InlineData(1000, " ", 0, InvalidPasswordEntryReason.PasswordEmpty)]
        [InlineData(1000, "ABC123", 0, InvalidPasswordEntryReason.PasswordTooShort)]
        [InlineData(1000, "ABC12345", 0, InvalidPasswordEntryReason.PasswordTooLong)]
        [InlineData(1000, "abc1234", 0, InvalidPasswordEntryReason.PasswordContainsInvalidCharacters)]
        [InlineData(9999999, "ABC1234", 256, InvalidPasswordEntryReason.CommentTooLong)]
        public void InvalidEntryThrowsItsFirstBrokenRuleAndStoresNothing(int number, string password, int commentLength, InvalidPasswordEntryReason reason)
        {
            InvalidPasswordEntryException exception = Assert.Throws<InvalidPasswordEntryException>(
                () => Build("anna", false).CreatePasswordEntry(new PasswordEntry(number, password, new string('x', commentLength))));
            Assert.Equal(reason, exception.Reason);
            Assert.Equal(0, RowCount());
        }

        [Fact]
        public void WritesWithoutTheRightAreRefused()
        {
            // anna stores a row; ben's host then runs on the same database.
            Build("anna", false).CreatePasswordEntry(new PasswordEntry(1234, "ABC1234", null));
            PasswordEntryManager manager = Build("ben", false);

            Assert.Equal("CNP04001", manager.CreatePasswordEntry(new PasswordEntry(5678, "ABC1234", null)).MessageId);
            Assert.Equal("CNP04002", manager.UpdatePasswordEntry(1234, new PasswordEntry(1234, "NEU0000", null)).MessageId);
            Assert.Equal("CNP04003", manager.DeletePasswordEntry(1234).MessageId);
            Assert.Equal("ABC1234", manager.ReadPasswordEntry(1234).PasswordEntry.ConsultantNumberPassword);
            // None of ben's writes reached the table, but reading is still allowed.
            Assert.Equal(1, RowCount());
        }

        [Fact]
        public void OfflineWritesAreRefusedAndReadsComeFromTheToken()
        {
            // Offline, the host reads the token file that DcpmHost points the settings at.
            PasswordEntryManager manager = Build("anna", true);

            Assert.Equal("CNP04006", manager.CreatePasswordEntry(new PasswordEntry(5678, "ABC1234", null)).MessageId);
            Assert.Equal("CNP04004", manager.UpdatePasswordEntry(1001, new PasswordEntry(1001, "NEU0000", null)).MessageId);
            Assert.Equal("CNP04005", manager.DeletePasswordEntry(1001).MessageId);
            Assert.Equal("OFFLINE", manager.ReadPasswordEntry(1001).PasswordEntry.ConsultantNumberPassword);
            Assert.Equal(1001, manager.GetAllPasswordEntries().PasswordEntries.Single().ConsultantNumber);
            // Offline reads come from the token and leave the table empty.
            Assert.Equal(0, RowCount());
        }

        [Fact]
        public void RowWhoseKeyDiffersFromItsDataIsRefused()
        {
            PasswordEntryManager manager = Build("anna", false);
            manager.CreatePasswordEntry(new PasswordEntry(1234, "ABC1234", null));
            // The UPDATE has no WHERE clause, so every row gets key 4321 while its encrypted data
            // still holds 1234.
            server.Execute("UPDATE " + Table + " SET [consultantId] = @id", "@id", 4321);

            Assert.Throws<InvalidConsultantIdException>(() => manager.GetAllPasswordEntries());
        }

        public void Dispose()
        {
            host?.Dispose();
            server.Dispose();
        }

        /// <summary>
        /// Builds the manager as the plug-in manager does, in the host's root work item, with the
        /// given user logged on.
        /// </summary>
        private PasswordEntryManager Build(string logOnUser, bool offline)
        {
            // Only one host is kept alive at a time; the previous one is ended before a new one
            // starts.
            host?.Dispose();
            host = new DcpmHost(server, logOnUser, offline);
            return host.Root.Items.AddNew<PasswordEntryManager>();
        }

        private int RowCount()
        {
            // Counts rows in the table directly, independent of what the manager reports.
            return Convert.ToInt32(server.Execute("SELECT COUNT(*) FROM " + Table));
        }
    }
}
