using System;
using System.Xml.Serialization;

namespace Torderel.Security.IdentityManagement
{
    /// <summary>
    /// The action to be taken
    /// </summary>
    [XmlSerializerAssembly]
    [Serializable]
    [XmlType(Namespace = "http://xml.torderel.example/security/identitymanagement/types")]
    public enum TorderelIdentityAction
    {
        /// <summary>
        /// no action
        /// </summary>
        None = 0,

        /// <summary>
        /// to create a new torderel identity
        /// </summary>
        New,

        /// <summary>
        /// to edit an existing torderel identity
        /// </summary>
        Edit,

        /// <summary>
        /// to save an existing torderel identity
        /// </summary>
        Save
    }
}
