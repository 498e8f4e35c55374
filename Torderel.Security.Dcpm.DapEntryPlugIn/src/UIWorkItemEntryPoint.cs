/*
 * Loads and activates the business logic component from the DapEntry configuration context when
 * the work item starts, then turns one command string into a request run through the object
 * provider manager. The navigation and request members return null or false, and Init does
 * nothing, so no navigation part of its own is ever offered.
 */
namespace Torderel.Security.Dcpm.DapEntryPlugIn
{
    #region Usings

    using System.Collections.Generic;
    using Torderel.Arbeitsplatz.Core.PlugIns;
    using Torderel.Framework.PresentationModel;
    using Torderel.Security.Dcpm.Interface.Constants;
    using Torderel.Arbeitsplatz.Core.PlugInInterfaces;
    using Torderel.Framework.ConfigurationModel;
    using Torderel.Framework.WorkItemModel;
    using Torderel.Framework.PlugInModel;
    using Torderel.Framework.ServiceModel;
    using Torderel.Framework.PresentationModel.SmartParts;

    #endregion

    public sealed class UIWorkItemEntryPoint : UIWorkItem, IUIWorkItemEntryPoint
    {
        /// <summary>
        ///     Gets or sets the ObjectProviderManager.
        /// </summary>
        /// <value>The object provider manager.</value>
        [ServiceDependency(Required = true)]
        public IObjectProviderManager ObjectProviderManager { get; set; }

        #region Overrides

        /// <summary>
        ///     Raises the <see cref="UIWorkItem.OnRunStarted" /> event for
        ///     this <see cref="UIWorkItem" />.
        /// </summary>
        /// <remarks>
        ///     Calls the base implementation first, then loads and activates the business logic plug-in.
        /// </remarks>
        protected override void OnRunStarted()
        {
            base.OnRunStarted();

            // The configuration manager service is cast to the context manager interface, and the
            // cast throws InvalidCastException if the registered object does not implement it.
            var configurationContextManager =
                (IConfigurationContextManager)RootWorkItem.Services.Get<IConfigurationManager>(true);

            var configurationContext =
                configurationContextManager.GetConfigurationContext(GlobalConstants.DapEntry);

            var manager = RootWorkItem.Services.Get<IPlugInManager>(true);
            // The component must be loaded before ActivatePlugIns so that it is among the plug-ins
            // being activated.
            manager.LoadPlugIn(configurationContext, GlobalConstants.BusinessLogicComponent);
            manager.ActivatePlugIns();
        }

        public void Execute(string command, object[] parameters)
        {
            // This is the static object.Equals, so a null command gives false, and any command
            // other than this exact, case-sensitive string is ignored; parameters are never read.
            if (Equals(command, "Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordList"))
            {
                ObjectProviderManager.RunObject(MessageKeys.RequestExecuteKeyDcpmContentExecuteKey);
            }
        }

        public ISmartPart GetNaviSmartPart(string key)
        {
            return null;
        }

        public void Init(IList<Prerequisite> prerequisites)
        {
        }

        public bool IsNaviAvailable(string key)
        {
            return false;
        }

        public object Request(string requestKey, string objectKey, object[] customParameters)
        {
            return null;
        }

        #endregion
    }
}
