/*
 * Stand-in for the IAM server's IAM manager, its part for the identity providers' plug-ins: the
 * providers of the identity service and the universal group of its settings. (Its other parts are
 * the other files of the partial class.)
 */
using System.Collections.Generic;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IamServer
{
    public partial class IamManager
    {
        public IEnumerable<IdentityProviderInfo> ProviderInfos => this.IdentityService.GetProviderInfos().IdentityProviderInfos;

        public string GetUniversalGroupName(IdentityProviderInfo providerInfo, bool checkExists)
        {
            return checkExists && !providerInfo.Available ? null : ((IInternalIdentityManager)this.IdentityService).Settings.UniversalGroupName;
        }
    }
}
