/*
 * Stand-in for the policy-management plug-in's policy manager and for the rights administration's
 * business logic (component Torderel.Security.AccessManagement.PolicyAdministration.BusinessLogic.Component):
 * the workplace's resource tree (InvalidRight marks a right in an invalid version), each subject's
 * right per resource and who is online, held in memory in the data file's PolicyManagement
 * section. The subjects are the identity service's identities and the IAM manager's groups.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.ServiceModel;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.AccessManagement.Interfaces;
using Torderel.Security.AccessManagement.PolicyAdministration;
using Torderel.Security.AccessManagement.PolicyAdministration.Data;
using Torderel.Security.AccessManagement.PolicyManagement;
using Torderel.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Messages;

namespace Torderel.Security.IamServer
{
    [Service(typeof(IPolicyManager))]
    [Service(typeof(IPolicyAdministrationManager))]
    public partial class PolicyManager : IPolicyManager, IPolicyAdministrationManager
    {
        private readonly XElement section = IamServerData.Section("PolicyManagement");
        private PolicyOverview cache;

        public PolicyManager()
        {
            ResourceTreesContainer.Nodes.Clear();
            ResourceTreesContainer.Nodes.AddRange(this.section.Descendants("Resource").Select(r => new ResourceNode
            {
                Identifier = (string)r.Attribute("Identifier"),
                ComponentId = (string)r.AncestorsAndSelf("Resource").Last().Attribute("Identifier"),
                ResourcePath = string.Join("\\", r.AncestorsAndSelf("Resource").Reverse().Select(a => (string)a.Attribute("Displayname"))),
                ResourceDescriptionEntry = new ResourceDescriptionEntry { Displayname = (string)r.Attribute("Displayname"), Type = (string)r.Attribute("Type") }
            }));
        }

        [ServiceDependency]
        public IIdentityManager IdentityManager { get; set; }

        [ServiceDependency]
        public IIamManager IamManager { get; set; }

        public bool DapHasInvalidRight => this.section.Descendants("Resource").Any(r => r.Attribute("InvalidRight") != null);

        /// <summary>
        /// The overview of the current data; kept until the caches are cleared.
        /// </summary>
        public PolicyOverview GetPolicyOverview()
        {
            lock (this.section)
            {
                if (this.cache != null)
                {
                    return this.cache;
                }
                var overview = new PolicyOverview();
                var names = this.IdentityManager.GetTorderelIdentities(new GetTorderelIdentitiesRequest()).TorderelIdentities.ToDictionary(i => i.Identifier, i => i.Givenname + " " + i.Surname);
                this.IamManager.GetTorderelGroups().ToList().ForEach(g => names.Add(g.Identifier, g.GetStringValue("name")));
                Func<string, string> name = id => names.TryGetValue(id, out var found) ? found : id;
                names.ToList().ForEach(subject => overview.Subjects.Rows.Add(subject.Key, subject.Value));
                ResourceTreesContainer.Nodes.ForEach(n => overview.Resources.Rows.Add(n.Identifier, n.ResourceDescriptionEntry.Displayname, n.ResourcePath, (bool?)this.Resource(n.Identifier).Attribute("InvalidRight") == true));
                foreach (var right in this.section.Elements("Right"))
                {
                    var node = ResourceTreesContainer.FindNodeByResourceId((string)right.Attribute("Resource"));
                    overview.Rights.Rows.Add((string)right.Attribute("Subject"), name((string)right.Attribute("Subject")), node.Identifier, node.ResourceDescriptionEntry.Displayname, node.ResourcePath, EffectText(right), string.Join(", ", right.Elements("Value").Select(v => v.Value)));
                }
                foreach (var online in this.section.Elements("Online"))
                {
                    overview.Online.Rows.Add((string)online.Attribute("Subject"), name((string)online.Attribute("Subject")), (string)online.Attribute("Computer"), ((DateTime)online.Attribute("Since")).ToString("g", CultureInfo.CurrentCulture));
                }
                return this.cache = overview;
            }
        }

        /// <summary>
        /// The right's effect as the pages show it.
        /// </summary>
        private static string EffectText(XElement right)
        {
            return (string)right.Attribute("Effect") == "Deny" ? Common.Effect_Deny : (bool?)right.Attribute("Restricted") == true ? Common.Effect_RestrictedPermit : Common.Effect_Permit;
        }

        public void ClearCaches()
        {
            lock (this.section)
            {
                this.cache = null;
            }
        }

        /// <summary>
        /// Converts the resource's rights from their invalid version (valid ones stay as they are); fails while
        /// one of them belongs to a subject the IAM server no longer knows.
        /// </summary>
        public OperationResult RepairInvalidRight(string resourceId)
        {
            lock (this.section)
            {
                var subjects = this.GetPolicyOverview().Subjects.Rows.Cast<DataRow>().Select(s => (string)s["SubjectId"]).ToList();
                var failed = this.section.Elements("Right").Any(r => (string)r.Attribute("Resource") == resourceId && !subjects.Contains((string)r.Attribute("Subject")));
                if (!failed)
                {
                    this.Resource(resourceId).SetAttributeValue("InvalidRight", null);
                }
                return new OperationResult { ResultCategory = failed ? ResultCategoryTypes.Failure : ResultCategoryTypes.Success };
            }
        }
    }
}
