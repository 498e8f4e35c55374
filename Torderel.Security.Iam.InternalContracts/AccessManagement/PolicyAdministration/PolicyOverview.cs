/*
 * The data of the rights administration's pages: the subjects (users), the resources (marked when
 * their right is in an invalid version), each subject's right per resource with its restriction
 * values and who is online.
 */
using System;
using System.Data;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Data
{
    public partial class PolicyOverview : DataSet
    {
        /// <summary>
        /// Creates all nine tables at once, so every getter finds its table; the four role tables
        /// are instances of their nested classes, which the casts in their getters need.
        /// </summary>
        public PolicyOverview()
        {
            this.Tables.Add(Table("Subjects", "SubjectId", "Displayname"));
            this.Tables.Add(Table("Resources", "ResourceId", "Displayname", "ResourcePath", "InvalidRight"));
            this.Tables.Add(Table("Rights", "SubjectId", "Subject", "ResourceId", "Resource", "ResourcePath", "Effect", "RestrictionValues"));
            this.Tables.Add(Table("Online", "SubjectId", "Subject", "Computer", "LoggedOnSince"));
            this.Tables.Add(Table("Messages", "MessageId", "Severity"));
            this.Tables.Add(new TorderelRoleCommonUserTabeDataTable());
            this.Tables.Add(new TorderelRoleSubjectsUserTabeDataTable());
            this.Tables.Add(new TorderelRoleBaseRulesUserTabeDataTable());
            this.Tables.Add(new TorderelRoleHistoryUserTabeDataTable());
        }

        /// <summary>
        /// The getters look up a table by name on each call and return null if no table of that
        /// name exists.
        /// </summary>
        public DataTable Subjects
        {
            get { return this.Tables["Subjects"]; }
        }

        public DataTable Resources
        {
            get { return this.Tables["Resources"]; }
        }

        public DataTable Rights
        {
            get { return this.Tables["Rights"]; }
        }

        public DataTable Online
        {
            get { return this.Tables["Online"]; }
        }

        /// <summary>
        /// Creates a new named table; the overload below adds the columns to an existing table,
        /// which is how the nested table classes get theirs.
        /// </summary>
        private static DataTable Table(string name, params string[] columns)
        {
            return Table(new DataTable(name), columns);
        }

        private static DataTable Table(DataTable table, params string[] columns)
        {
            // Columns added by name alone are string columns, added in the order given, which the
            // positional Rows.Add calls rely on; a repeated column name throws
            // DuplicateNameException.
            Array.ForEach(columns, column => table.Columns.Add(column));
            return table;
        }
    }
}
