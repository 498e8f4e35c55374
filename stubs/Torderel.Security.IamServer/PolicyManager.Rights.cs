/*
 * Stand-in for the rights administration's business logic, its changes: a subject's right per
 * resource (Right elements of the data file's PolicyManagement section, with Effect, Restricted and
 * their restriction values as Value elements), held in memory, each change recorded in the role's
 * history (a Change element), and the rescue program's creation, which records its version in the
 * identity management's settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Torderel.Framework.Security;
using Torderel.Framework.Security.Authorization;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.AccessManagement.PolicyManagement;
using Torderel.Security.Iam.InternalContracts;

namespace Torderel.Security.IamServer
{
    public partial class PolicyManager
    {
        public void SetRight(string subjectId, string resourceId, Effect effect, bool restricted)
        {
            lock (this.section)
            {
                var right = this.Set(subjectId, resourceId, effect, restricted);
                this.Record(right, EffectText(right));
            }
        }

        public void RemoveRight(string subjectId, string resourceId, Effect effect)
        {
            lock (this.section)
            {
                var removed = this.section.Elements("Right").Where(r => (string)r.Attribute("Subject") == subjectId && (string)r.Attribute("Resource") == resourceId && (string)r.Attribute("Effect") == effect.ToString()).ToList();
                removed.Remove();
                removed.ForEach(right => this.Record(right, effect == Effect.Permit ? "Erlaubnis entfernt" : "Verbot entfernt"));
            }
        }

        public void RemoveRightsOfChildren(string subjectId, string resourceId)
        {
            lock (this.section)
            {
                var children = this.Resource(resourceId).Descendants("Resource").Select(r => (string)r.Attribute("Identifier")).ToList();
                var removed = this.section.Elements("Right").Where(r => (string)r.Attribute("Subject") == subjectId && children.Contains((string)r.Attribute("Resource"))).ToList();
                removed.Remove();
                removed.ForEach(right => this.Record(right, "entfernt (Darunter entfernen)"));
            }
        }

        public void ChangeRestrictionValues(string subjectId, string resourceId, Effect effect, IEnumerable<ResourceParameterValue> oldValues, IEnumerable<ResourceParameterValue> newValues)
        {
            lock (this.section)
            {
                if (newValues.Any())
                {
                    this.Set(subjectId, resourceId, effect, true);
                }
                var right = this.Right(subjectId, resourceId);
                if (right != null && (oldValues.Any() || newValues.Any()))
                {
                    right.Elements("Value").Where(v => oldValues.Any(old => old.Value == v.Value)).Remove();
                    right.Add(newValues.Select(value => new XElement("Value", value.Value)));
                    this.Record(right, EffectText(right) + ", Werte: " + string.Join(", ", right.Elements("Value").Select(v => v.Value)));
                }
            }
        }

        public void CreateRescueProgram(string version)
        {
            ((IInternalIdentityManager)this.IdentityManager).Settings.EmergencyVersion = version;
        }

        /// <summary>
        /// Gives the subject the right on the resource (a new Right element where it has none).
        /// </summary>
        private XElement Set(string subjectId, string resourceId, Effect effect, bool restricted)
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
            return right;
        }

        /// <summary>
        /// Records the change of the right in its subject's role history (a Change element): what
        /// changed on which resource, by the logged-on user, now.
        /// </summary>
        private void Record(XElement right, string change)
        {
            var resource = ResourceTreesContainer.FindNodeByResourceId((string)right.Attribute("Resource")).ResourceDescriptionEntry.Displayname;
            this.section.Add(new XElement("Change", new XAttribute("Subject", right.Attribute("Subject").Value), new XAttribute("Type", ChangeEntryType.Changed),
                new XAttribute("By", ((TorderelPrincipal)Thread.CurrentPrincipal).TorderelId), new XAttribute("At", DateTime.Now), new XAttribute("Description", resource + ": " + change)));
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
