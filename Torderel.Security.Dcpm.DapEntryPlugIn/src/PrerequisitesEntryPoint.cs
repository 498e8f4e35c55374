/*
 * Builds the one prerequisite that decides whether the password management component can be used.
 * GetPrerequisites creates it for component B0000549, with the content page function key locked on
 * failure. It presets IsFulfilled from the same three tests that the prerequisite's Check runs,
 * then appends it to the instance's list. The work item comes through the constructor, and the
 * configuration services are injected as properties, so GetPrerequisites must run after injection.
 */
namespace Torderel.Security.Dcpm.DapEntryPlugIn
{
    using System.Collections.Generic;
    using Torderel.Arbeitsplatz.Core.Interface;
    using Torderel.Arbeitsplatz.Core.PlugIns;
    using Torderel.ConfigDB;
    using Torderel.Framework.ConfigurationModel;
    using Torderel.Framework.Security.Authorization;
    using Torderel.Framework.ServiceModel;
    using Torderel.Framework.WorkItemModel;
    using Torderel.Security.Iam.InternalContracts;
    using Torderel.Security.IdentityManagement;

    public sealed class PrerequisitesEntryPoint : IPrerequisitesEntryPoint
    {
        #region Fields

        /// <summary>
        ///     Keeps the prerequisites.
        /// </summary>
        private readonly IList<Prerequisite> prerequisites;

        /// <summary>
        /// This is created on first use from the injected ConfigurationManager and then reused, so
        /// it must not be read before that property is set.
        /// </summary>
        private IIamEnvironment iamEnvironment;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the PrerequisitesEntryPoint class.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        public PrerequisitesEntryPoint([ServiceDependency] WorkItem workItem)
        {
            if (workItem != null)
            {
                prerequisites = new List<Prerequisite>();
                WorkItem = workItem;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the ConfigurationManager.
        /// </summary>
        /// <value>The configuration manager.</value>
        [ServiceDependency(Required = true)]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        ///     Gets or sets the ConfigDBManager.
        /// </summary>
        [ServiceDependency(Required = true)]
        public IConfigDBManager ConfigDBManager { get; set; }

        #endregion

        #region Properties

        private IIamEnvironment IamEnvironment
        {
            get { return iamEnvironment ?? (iamEnvironment = new IamEnvironment(ConfigurationManager)); }
        }

        private WorkItem WorkItem { get; set; }

        #endregion

        #region Public Methods and Operators

        public IList<Prerequisite> GetPrerequisites()
        {
            Prerequisite dcpmPrerequisite = new CustomPrerequisitePasswordManagement(
                "B0000549",
                new List<string> { "Torderel.Security.Dcpm.ContentPage" },
                WorkItem,
                IamEnvironment,
                ConfigDBManager.ConfigDB);

            // Short-circuit order means the authorization lookup runs only when policy management
            // is active, and the offline token test runs only when access is allowed.
            if (Utils.PolicyManagementActive() && ApplicationAccess.IsAllowed(WorkItem) &&
                !IamEnvironment.CanUseOfflineToken(ConfigDBManager.ConfigDB))
            {
                dcpmPrerequisite.IsFulfilled = true;
            }

            // Each call appends another prerequisite to the same list and returns that list, so
            // two calls give two entries.
            prerequisites.Add(dcpmPrerequisite);

            return prerequisites;
        }

        #endregion
    }
}
