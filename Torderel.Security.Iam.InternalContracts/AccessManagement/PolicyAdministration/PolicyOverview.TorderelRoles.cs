/*
 * The data of a role's details, each table as the user page shows it ("UT"): its common row, its
 * subjects, its base rules and its change history; a message row when the role has no details.
 */
using System.Data;
using Torderel.Framework.Messages;
using Torderel.Security.AccessManagement.Authorization;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Data
{
    public partial class PolicyOverview
    {
        /// <summary>
        /// Holds message rows, such as one for a role that has no details; the PolicyOverview
        /// constructor creates it with the columns MessageId and Severity.
        /// </summary>
        public DataTable Messages
        {
            get { return this.Tables["Messages"]; }
        }

        /// <summary>
        /// These casts succeed because the constructor adds instances of the nested table classes
        /// under exactly these names; if a name no longer matches, the lookup returns null.
        /// </summary>
        public TorderelRoleCommonUserTabeDataTable TorderelRoleCommonUserTabe
        {
            get { return (TorderelRoleCommonUserTabeDataTable)this.Tables["TorderelRoleCommonUserTabe"]; }
        }

        public TorderelRoleSubjectsUserTabeDataTable TorderelRoleSubjectsUserTabe
        {
            get { return (TorderelRoleSubjectsUserTabeDataTable)this.Tables["TorderelRoleSubjectsUserTabe"]; }
        }

        public TorderelRoleBaseRulesUserTabeDataTable TorderelRoleBaseRulesUserTabe
        {
            get { return (TorderelRoleBaseRulesUserTabeDataTable)this.Tables["TorderelRoleBaseRulesUserTabe"]; }
        }

        public TorderelRoleHistoryUserTabeDataTable TorderelRoleHistoryUserTabe
        {
            get { return (TorderelRoleHistoryUserTabeDataTable)this.Tables["TorderelRoleHistoryUserTabe"]; }
        }

        public void NewMessagesRow(string messageId, MessageSeverity severity)
        {
            // Rows.Add maps values by position, so the argument order must match the column order
            // MessageId, Severity.
            this.Messages.Rows.Add(messageId, severity);
        }

        public void NewTorderelRoleCommonRow(string displayname, string torderelRoleIdentifier, string description, string isActive)
        {
            // Values go in the column order Displayname, TorderelRoleIdentifier, Description,
            // IsActive.
            this.TorderelRoleCommonUserTabe.Rows.Add(displayname, torderelRoleIdentifier, description, isActive);
        }

        public void NewTorderelRoleSubjectsRow(SubjectTypes subjectType, string torderelRoleIdentifier, string displayname, string givenname, string surname, string state)
        {
            // The SubjectType column is a string column, since it was added by name alone, so the
            // enum is stored as its name text, such as "User".
            this.TorderelRoleSubjectsUserTabe.Rows.Add(subjectType, torderelRoleIdentifier, displayname, givenname, surname, state);
        }

        /// <summary>
        /// Adds a rule with its effect as a text of the user page (Effect) and as flags (effekt).
        /// </summary>
        public void NewTorderelRoleBaseRulesRow(string resource, string torderelRoleIdentifier, AccessRightEffect effect, string resourcePath, string resourceType, string resourceUri)
        {
            // Restricted is tested first, so RightExists | Restricted (3) shows as a restricted
            // permit, RightExists alone (1) as a permit, and anything else, such as None (0) or
            // RightIsDeleted (4), as a deny.
            var text = effect.HasFlag(AccessRightEffect.Restricted) ? Common.Effect_RestrictedPermit : effect.HasFlag(AccessRightEffect.RightExists) ? Common.Effect_Permit : Common.Effect_Deny;
            // The first value fills the Tabe column with "UT", which marks the row as belonging to
            // the user page; the flags go into effekt and the display text into Effect.
            this.TorderelRoleBaseRulesUserTabe.Rows.Add("UT", resource, torderelRoleIdentifier, effect, text, resourcePath, resourceType, resourceUri);
        }

        public void NewTorderelRoleHistoryRow(string description, string torderelRoleIdentifier, string changedBy, string timestamp, string change, string oldValue, string newValue)
        {
            // Every value, the timestamp included, arrives as a prepared string, so no formatting
            // happens here.
            this.TorderelRoleHistoryUserTabe.Rows.Add(description, torderelRoleIdentifier, changedBy, timestamp, change, oldValue, newValue);
        }

        /// <summary>
        /// Each nested table sets its name through the base constructor, and that name is what the
        /// typed getter looks up; Table adds its columns.
        /// </summary>
        public class TorderelRoleCommonUserTabeDataTable : DataTable
        {
            public TorderelRoleCommonUserTabeDataTable()
                : base("TorderelRoleCommonUserTabe")
            {
                Table(this, "Displayname", "TorderelRoleIdentifier", "Description", "IsActive");
            }
        }

        public class TorderelRoleSubjectsUserTabeDataTable : DataTable
        {
            public TorderelRoleSubjectsUserTabeDataTable()
                : base("TorderelRoleSubjectsUserTabe")
            {
                Table(this, "SubjectType", "TorderelRoleIdentifier", "Displayname", "Givenname", "Surname", "State");
            }
        }

        public class TorderelRoleBaseRulesUserTabeDataTable : DataTable
        {
            public TorderelRoleBaseRulesUserTabeDataTable()
                : base("TorderelRoleBaseRulesUserTabe")
            {
                // This column order is the order in which NewTorderelRoleBaseRulesRow passes its
                // values.
                Table(this, "Tabe", "Resource", "TorderelRoleIdentifier", "effekt", "Effect", "ResourcePath", "ResourceType", "ResourceUri");
            }
        }

        public class TorderelRoleHistoryUserTabeDataTable : DataTable
        {
            public TorderelRoleHistoryUserTabeDataTable()
                : base("TorderelRoleHistoryUserTabe")
            {
                Table(this, "Description", "TorderelRoleIdentifier", "ChangedBy", "Timestamp", "Change", "OldValue", "NewValue");
            }
        }
    }
}
