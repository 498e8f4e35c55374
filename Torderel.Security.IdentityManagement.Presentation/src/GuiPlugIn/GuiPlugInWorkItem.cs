/*
 * The base of an identity provider's GUI plug-in: a work item, marked [IdentityProviderGui] with its
 * provider's type, that the identity editor runs for an account (base identity) at that provider.
 * It gives the provider, the account being edited, whether a new account may be added (while the
 * provider is available), a new account linked to its TORDEREL identity, the plug-in's view (built
 * by its catalog key), the arguments of the lists of the provider's accounts and the wizard's layout.
 */
using System;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.ServiceModel;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.ClientInterfaces.GuiPlugIn
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IdentityProviderGuiAttribute : Attribute
    {
        public IdentityProviderGuiAttribute(ProviderType providerType)
        {
            this.ProviderType = providerType;
        }

        public ProviderType ProviderType { get; }
    }

    /// <summary>
    /// The texts the identity wizard shows for the plug-in.
    /// </summary>
    public class WizardLayout
    {
        public string InfoText { get; set; }
    }

    public abstract class GuiPlugInWorkItem : UIWorkItem
    {
        public ShowBaseIdentityListArguments ShowBaseIdentityListArguments { get; } = new ShowBaseIdentityListArguments();

        public WizardLayout WizardLayout { get; } = new WizardLayout();

        public IdentityProviderInfo ProviderInfo { get; set; }

        /// <summary>
        /// The account the plug-in's view edits.
        /// </summary>
        public BaseIdentity BaseIdentity { get; set; }

        [ServiceDependency]
        public IIamManager IamManager { get; set; }

        public abstract string IdentityGuiSmartPartTypeCatalogKey { get; }

        public virtual IdentityGuiPlugInView IdentityGuiSmartPartInstance
        {
            get
            {
                return (IdentityGuiPlugInView)this.Services.Get<ISmartPartManager>(true).AddNewSmartPart(
                    this.IdentityGuiSmartPartTypeCatalogKey, this.IdentityGuiSmartPartTypeCatalogKey, this);
            }
        }

        public virtual bool CanAddNew(BaseIdentity baseIdentity)
        {
            return this.ProviderInfo.Available;
        }

        public virtual BaseIdentity CreateBaseIdentity(TorderelIdentity torderelIdentity, IdentityProviderInfo providerInfo)
        {
            return new BaseIdentity { ProviderIdentifier = providerInfo.ProviderIdentifier, ProviderInfo = providerInfo, LinkedTo = torderelIdentity.Identifier, Provisionally = true };
        }
    }
}
