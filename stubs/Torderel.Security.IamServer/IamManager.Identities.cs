/*
 * Stand-in for the IAM server's IAM manager, its identity part: a changed TORDEREL identity is
 * stored in the identity service's store and announced. (Its groups part is the other file of the
 * partial class.)
 */
using System;
using System.Collections.Generic;
using Torderel.Framework.EventModel;
using Torderel.Framework.ServiceModel;
using Torderel.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Messages;

namespace Torderel.Security.IamServer
{
    public partial class IamManager
    {
        public event EventHandler<DataEventArgs<TorderelIdentity>> TorderelIdentityChanged;

        public event EventHandler<DataEventArgs<TorderelIdentity>> TorderelIdentityGroupAssignmentChanged;

        public event EventHandler<DataEventArgs<TorderelIdentity>> TorderelIdentityRemoved;

        public event EventHandler<DataEventArgs<IList<string>>> TorderelIdentitiesChanged;

        [ServiceDependency]
        public IIdentityManager IdentityService { get; set; }

        public void SaveTorderelIdentity(TorderelIdentity torderelIdentity)
        {
            var stored = this.IdentityService.GetTorderelIdentity(new TorderelIdentityRequest { TorderelIdentityIdentifier = torderelIdentity.Identifier }).TorderelIdentity;
            stored.Givenname = torderelIdentity.Givenname;
            stored.Surname = torderelIdentity.Surname;
            this.TorderelIdentityChanged?.Invoke(this, new DataEventArgs<TorderelIdentity>(stored));
        }
    }
}
