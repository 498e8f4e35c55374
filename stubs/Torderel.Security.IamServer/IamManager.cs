/*
 * Stand-in for the IAM server's IAM manager, its groups part: the TORDEREL groups held in memory,
 * seeded from the data file's TorderelGroups section; each added, changed or removed group is
 * announced. (Its identity part is the other file of the partial class.)
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torderel.Framework.EventModel;
using Torderel.Framework.PlugInModel;
using Torderel.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IamServer
{
    [Service(typeof(IIamManager))]
    public partial class IamManager : IIamManager
    {
        private readonly List<TorderelGroup> groups = IamServerData.Section("TorderelGroups").Elements("Group").Select(element =>
        {
            var group = new TorderelGroup { Identifier = (string)element.Attribute("Identifier"), Members = element.Elements("Member").Select(member => member.Value).ToList() };
            group.IdentityAttributes.AddRange(element.Attributes().Where(a => a.Name != "Identifier").Select(a => new IdentityAttribute { Name = a.Name.LocalName, Value = a.Value }));
            return group;
        }).ToList();

        public event EventHandler<DataEventArgs<TorderelGroup>> TorderelGroupAdded;

        public event EventHandler<DataEventArgs<TorderelGroup>> TorderelGroupChanged;

        public event EventHandler<DataEventArgs<TorderelGroup>> TorderelGroupRemoved;

        public IList<TorderelGroup> GetTorderelGroups()
        {
            return this.groups.ToList();
        }

        /// <summary>
        /// A new group gets an identifier and the source TORDEREL; a known one takes the given attributes.
        /// </summary>
        public void SaveTorderelGroup(TorderelGroup torderelGroup)
        {
            if (torderelGroup.Identifier == null)
            {
                torderelGroup.Identifier = Guid.NewGuid().ToString();
                torderelGroup.IdentityAttributes["source", true].Value = "TORDEREL";
                this.groups.Add(torderelGroup);
                this.TorderelGroupAdded?.Invoke(this, new DataEventArgs<TorderelGroup>(torderelGroup));
                return;
            }
            var stored = this.groups.Single(group => group.Identifier == torderelGroup.Identifier);
            torderelGroup.IdentityAttributes.ForEach(attribute => stored.IdentityAttributes[attribute.Name, true].Value = attribute.Value);
            this.TorderelGroupChanged?.Invoke(this, new DataEventArgs<TorderelGroup>(stored));
        }

        public void DeleteTorderelGroup(string identifier)
        {
            var stored = this.groups.Find(group => group.Identifier == identifier);
            if (stored != null && this.groups.Remove(stored))
            {
                this.TorderelGroupRemoved?.Invoke(this, new DataEventArgs<TorderelGroup>(stored));
            }
        }
    }
}
