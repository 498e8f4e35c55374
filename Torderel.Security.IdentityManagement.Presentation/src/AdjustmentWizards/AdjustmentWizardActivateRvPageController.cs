/*
 * Page controller that only exposes the identity and policy manager services, both marked as
 * required service dependencies.
 */
using Torderel.Framework.ServiceModel;
using Torderel.Security.AccessManagement.Interfaces;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.Presentation.AdjustmentWizards
{
  public class AdjustmentWizardActivateRvPageController
  {
    [ServiceDependency(Required = true)]
    public IIamManager IamManager { get; set; }

    [ServiceDependency(Required = true)]
    public IPolicyManager PolicyManager { get; set; }
  }
}
