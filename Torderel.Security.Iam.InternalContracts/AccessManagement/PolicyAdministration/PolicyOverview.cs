/*
 * The data of the rights administration's pages: the subjects (users), the resources, each
 * subject's right per resource and who is online.
 */
using System;
using System.Data;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Data
{
    public class PolicyOverview : DataSet
    {
        public PolicyOverview()
        {
            this.Tables.Add(Table("Subjects", "SubjectId", "Displayname"));
            this.Tables.Add(Table("Resources", "ResourceId", "Displayname", "ResourcePath"));
            this.Tables.Add(Table("Rights", "SubjectId", "Subject", "ResourceId", "Resource", "ResourcePath", "Effect"));
            this.Tables.Add(Table("Online", "SubjectId", "Subject", "Computer", "LoggedOnSince"));
        }

        public DataTable Subjects => this.Tables["Subjects"];

        public DataTable Resources => this.Tables["Resources"];

        public DataTable Rights => this.Tables["Rights"];

        public DataTable Online => this.Tables["Online"];

        private static DataTable Table(string name, params string[] columns)
        {
            var table = new DataTable(name);
            Array.ForEach(columns, column => table.Columns.Add(column));
            return table;
        }
    }
}
