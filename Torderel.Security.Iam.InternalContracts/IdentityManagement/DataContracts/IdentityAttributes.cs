/*
 * The attributes of an identity, found by name.
 */
using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class IdentityAttributes : List<IdentityAttribute>
    {
        /// <summary>
        /// The attribute of the name; null when it is missing.
        /// </summary>
        public IdentityAttribute this[string name]
        {
            get { return this[name, false]; }
        }

        /// <summary>
        /// The attribute of the name; a missing one is added when <paramref name="create"/> is set, otherwise null.
        /// </summary>
        public IdentityAttribute this[string name, bool create]
        {
            get
            {
                var attribute = this.Find(a => a.Name == name);
                if (attribute == null && create)
                {
                    attribute = new IdentityAttribute { Name = name };
                    this.Add(attribute);
                }
                return attribute;
            }
        }
    }
}
