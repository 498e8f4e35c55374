/*
 * Stand-in for the rights administration's business logic, its changes: a subject's right per
 * resource (Right elements of the data file's PolicyManagement section, with Effect, Restricted and
 * their restriction values as Value elements), held in memory, and the rescue program's creation,
 * which records its version in the identity management's settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Torderel.Framework.Security.Authorization;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.Iam.InternalContracts;

namespace Torderel.Security.IamServer
{
    public partial class PolicyManager
    {
        public void SetRight(string subjectId, string resourceId, Effect effect, bool restricted)
        {
            lock (this.section)
            {
                var right = this.Right(subjectId, resourceId);
                if (right == null)
                {
                    right = new XElement("Right", new XAttribute("Subject", subjectId), new XAttribute("Resource", resourceId));
                    this.section.Add(right);
                }
                right.SetAttributeValue("Effect", effect);
                right.SetAttributeValue("Restricted", restricted ? (object)true : null);
                if (!restricted)
                {
                    right.RemoveNodes();
                }
            }
        }

        public void RemoveRight(string subjectId, string resourceId, Effect effect)
        {
            lock (this.section)
            {
                this.section.Elements("Right").Where(r => (string)r.Attribute("Subject") == subjectId && (string)r.Attribute("Resource") == resourceId && (string)r.Attribute("Effect") == effect.ToString()).Remove();
            }
        }

        public void RemoveRightsOfChildren(string subjectId, string resourceId)
        {
            lock (this.section)
            {
                var children = this.Resource(resourceId).Descendants("Resource").Select(r => (string)r.Attribute("Identifier")).ToList();
                this.section.Elements("Right").Where(r => (string)r.Attribute("Subject") == subjectId && children.Contains((string)r.Attribute("Resource"))).Remove();
            }
        }

        public void ChangeRestrictionValues(string subjectId, string resourceId, Effect effect, IEnumerable<ResourceParameterValue> oldValues, IEnumerable<ResourceParameterValue> newValues)
        {
            lock (this.section)
            {
                if (newValues.Any())
                {
                    this.SetRight(subjectId, resourceId, effect, true);
                }
                var right = this.Right(subjectId, resourceId);
                right?.Elements("Value").Where(v => oldValues.Any(old => old.Value == v.Value)).Remove();
                right?.Add(newValues.Select(value => new XElement("Value", value.Value)));
            }
        }

        public void CreateRescueProgram(string version)
        {
            ((IInternalIdentityManager)this.IdentityManager).Settings.EmergencyVersion = version;
        }

        private XElement Resource(string resourceId)
        {
            return this.section.Descendants("Resource").Single(r => (string)r.Attribute("Identifier") == resourceId);
        }

        /// <summary>
        /// The subject's right on the resource; null when it has none.
        /// </summary>
        private XElement Right(string subjectId, string resourceId)
        {
            return this.section.Elements("Right").FirstOrDefault(r => (string)r.Attribute("Subject") == subjectId && (string)r.Attribute("Resource") == resourceId);
        }
    }
}
