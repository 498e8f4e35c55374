/*
 * The identity editor's part for one identity provider: it runs the provider's GUI plug-in (the
 * work item marked [IdentityProviderGui] with the provider's type) for the TORDEREL identity's
 * account at that provider or, when the identity has none there and the plug-in allows it, for a
 * new account with the plug-in's values; and shows the plug-in's view in a dialog on a copy of the
 * account, which OK saves through the IAM manager while the plug-in's controllers pass their checks
 * (otherwise it tells the user the first failed check's message).
 */
using System.Linq;
using Torderel.Framework.Host;
using Torderel.Framework.Messages;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.Validation;
using Torderel.Security.IdentityManagement.ClientInterfaces.GuiPlugIn;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Messages;

namespace Torderel.Security.IdentityManagement.Presentation
{
    public sealed class IdentityEditorWorkItem : UIWorkItem
    {
        [ServiceDependency]
        public IIamManager IamManager { get; set; }

        [ServiceDependency]
        public IIdentityManager IdentityManager { get; set; }

        [ServiceDependency]
        public IValidationManager ValidationManager { get; set; }

        /// <summary>
        /// The identity whose account is edited, given before the editor runs.
        /// </summary>
        public string TorderelIdentityIdentifier { get; set; }

        public ProviderType ProviderType { get; set; }

        protected override void OnRunStarted()
        {
            base.OnRunStarted();
            var identity = this.IdentityManager.GetTorderelIdentity(new TorderelIdentityRequest { TorderelIdentityIdentifier = this.TorderelIdentityIdentifier }).TorderelIdentity;
            var providerInfo = this.IamManager.ProviderInfos.First(provider => provider.ProviderIdentifier.ProviderType == this.ProviderType);
            var plugIn = (GuiPlugInWorkItem)this.WorkItems.AddNew(TypeCatalog.Find<IdentityProviderGuiAttribute>(attribute => attribute.ProviderType.ToString(), this.ProviderType.ToString()));
            plugIn.ProviderInfo = providerInfo;
            plugIn.Run();
            var account = this.IamManager.GetBaseIdentities(providerInfo).FirstOrDefault(baseIdentity => baseIdentity.LinkedTo == identity.Identifier);
            if (account == null && !plugIn.CanAddNew(null))
            {
                this.Services.Get<IMessageManager>(true).Show(this, "Torderel.Security.IdentityManagement.NewAccountRefused", plugIn.ShowBaseIdentityListArguments.WindowTitle);
                return;
            }
            plugIn.BaseIdentity = account == null ? plugIn.CreateBaseIdentity(identity, providerInfo) : Copy(account);
            var title = identity.Givenname + " " + identity.Surname + " - " + plugIn.ShowBaseIdentityListArguments.WindowTitle;
            var view = new IdentityEditorView(plugIn.IdentityGuiSmartPartInstance, title, () => this.Save(plugIn));
            var workspaces = this.Services.Get<IWorkspaceManager>(true);
            var workspace = workspaces.AddNewWorkspace(null, "Torderel.Framework.PresentationModel.Workspaces.SdiWorkspace", this);
            workspace.Show(view);
            workspaces.RemoveWorkspace(workspace, this);
        }

        /// <summary>
        /// Saves the plug-in's account unless a check of its controllers fails; whether it saved.
        /// </summary>
        private bool Save(GuiPlugInWorkItem plugIn)
        {
            var failed = plugIn.Items.OfType<Controller>().SelectMany(controller => this.ValidationManager.Validate(controller)).FirstOrDefault();
            if (failed != null)
            {
                this.Services.Get<IMessageManager>(true).Show(this, failed.MessageId);
                return false;
            }
            this.IamManager.SaveBaseIdentity(plugIn.BaseIdentity);
            return true;
        }

        private static BaseIdentity Copy(BaseIdentity account)
        {
            var copy = new BaseIdentity
            {
                Identifier = account.Identifier,
                ProviderIdentifier = account.ProviderIdentifier,
                ProviderInfo = account.ProviderInfo,
                LinkedTo = account.LinkedTo,
                IamLogOnName = account.IamLogOnName,
                IamIdentityState = account.IamIdentityState
            };
            copy.IdentityAttributes.AddRange(account.IdentityAttributes.Select(attribute => new IdentityAttribute { Name = attribute.Name, Value = attribute.Value }));
            return copy;
        }
    }
}
