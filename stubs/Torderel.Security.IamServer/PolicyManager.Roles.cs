/*
 * Stand-in for the policy manager's roles: the rights of a subject (identity or group) form its
 * role, whose identifier is the subject's; the role's change history is in the Change elements of
 * the data file's PolicyManagement section, and the restriction values of its right on a data
 * resource are that right's Value elements.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Torderel.Framework.Security.Authorization;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.AccessManagement.MessageContracts;
using Torderel.Security.AccessManagement.PolicyManagement;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Messages;

namespace Torderel.Security.IamServer
{
    public partial class PolicyManager
    {
        /// <summary>
        /// The role of the filter's identifier; none for an unknown subject.
        /// </summary>
        public GetTorderelRolesResponse GetTorderelRoles(GetTorderelRolesRequest request)
        {
            var id = request.Filter.TorderelRoleIdentifier;
            var response = new GetTorderelRolesResponse { Result = new OperationResult { ResultCategory = ResultCategoryTypes.Success } };
            var identity = this.Identity(id);
            var group = this.IamManager.GetTorderelGroups().FirstOrDefault(g => g.Identifier == id);
            if (identity == null && group == null)
            {
                return response;
            }
            lock (this.section)
            {
                response.TorderelRoles.Add(new TorderelRole
                {
                    Identifier = id,
                    Displayname = identity != null ? Represent(identity).TorderelIdentityDisplayname : group.GetStringValue("name"),
                    Description = group?.GetStringValue("description") ?? string.Empty,
                    BasePolicies = this.section.Elements("Right").Where(r => (string)r.Attribute("Subject") == id).Select(r => new BasePolicy
                    {
                        MainRule = new PolicyRule
                        {
                            Resource = new RuleResource { Identifier = (string)r.Attribute("Resource"), Displayname = ResourceTreesContainer.FindNodeByResourceId((string)r.Attribute("Resource"))?.ResourceDescriptionEntry.Displayname },
                            Effect = (Effect)Enum.Parse(typeof(Effect), (string)r.Attribute("Effect")),
                            Restricted = (bool?)r.Attribute("Restricted") == true
                        }
                    }).ToList()
                });
            }
            if (request.WithChangeHistoryAndSubjects)
            {
                this.AddChangeHistoryAndSubjectsToTorderelRole(response.TorderelRoles[0]);
            }
            return response;
        }

        public void AddChangeHistoryAndSubjectsToTorderelRole(TorderelRole torderelRole)
        {
            var identity = this.Identity(torderelRole.Identifier);
            torderelRole.Subjects = new TorderelRoleSubjects();
            if (identity != null)
            {
                torderelRole.Subjects.TorderelIdentityRepresents.Add(Represent(identity));
            }
            else
            {
                torderelRole.Subjects.TorderelGroupRepresents.Add(new TorderelGroupRepresent { Displayname = torderelRole.Displayname });
            }
            lock (this.section)
            {
                torderelRole.ChangeHistory = new ChangeHistory
                {
                    ChangeEntries = this.section.Elements("Change").Where(c => (string)c.Attribute("Subject") == torderelRole.Identifier).Select(c => new ChangeEntry
                    {
                        ChangeEntryType = (ChangeEntryType)Enum.Parse(typeof(ChangeEntryType), (string)c.Attribute("Type")),
                        Description = (string)c.Attribute("Description"),
                        TorderelIdentityRepresent = Represent(this.Identity((string)c.Attribute("By"))),
                        Timestamp = (DateTime)c.Attribute("At")
                    }).ToList()
                };
            }
        }

        /// <summary>
        /// The restriction values (column Value) of the role's right on the resource.
        /// </summary>
        public void ObValuesDetailsToDataTable(string torderelRoleIdentifier, string resourceUri, string effekt, DataTable obValues)
        {
            obValues.Clear();
            if (!obValues.Columns.Contains("Value"))
            {
                obValues.Columns.Add("Value");
            }
            lock (this.section)
            {
                foreach (var value in this.section.Elements("Right").Where(r => (string)r.Attribute("Subject") == torderelRoleIdentifier && (string)r.Attribute("Resource") == resourceUri).Elements("Value"))
                {
                    obValues.Rows.Add(value.Value);
                }
            }
        }

        private TorderelIdentity Identity(string id)
        {
            return this.IdentityManager.GetTorderelIdentities(new GetTorderelIdentitiesRequest()).TorderelIdentities.FirstOrDefault(i => i.Identifier == id);
        }

        /// <summary>
        /// The identity as a role's subject; the IAM data knows no deactivated identities.
        /// </summary>
        private static TorderelIdentityRepresent Represent(TorderelIdentity identity)
        {
            return new TorderelIdentityRepresent { TorderelIdentityDisplayname = identity.Givenname + " " + identity.Surname, Givenname = identity.Givenname, Surname = identity.Surname, ActivityState = ActivityState.Activate };
        }
    }
}
