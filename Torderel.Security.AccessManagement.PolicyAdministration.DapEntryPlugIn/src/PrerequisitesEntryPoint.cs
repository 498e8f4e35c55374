/*
 * Builds the list of prerequisites that the workplace uses to decide whether the rights
 * administration tool may be opened. GetPrerequisites creates a
 * RvIsActiveAndOfflineModusActivePrerequisite for component "B0000476" that locks the ContentPage
 * function key. It hands that prerequisite the lazily created IamEnvironment and the ConfigDB of
 * the injected ConfigDBManager, presets its fulfilled state, appends it to the instance list and
 * returns that same list. Both properties marked as required service dependencies must be injected
 * before GetPrerequisites runs, because the environment and the prerequisite both read them.
 */
#region Using Directives

#endregion

namespace Torderel.Security.AccessManagement.PolicyAdministration.DapEntryPlugIn
{
    #region Using Directives

    using System.Collections.Generic;

    using Torderel.Arbeitsplatz.Core.PlugIns;
    using Torderel.ConfigDB;
    using Torderel.Framework.ServiceModel;
    using Torderel.Framework.WorkItemModel;
    using Torderel.Security.Iam.InternalContracts;

    #endregion

    /// <summary>
    ///     class the provides the implementations of the IPrerequisitesEntryPoint interface
    /// </summary>
    public sealed class PrerequisitesEntryPoint : IPrerequisitesEntryPoint
    {
        /// <summary>
        ///     the work item
        /// </summary>
        private readonly WorkItem workItem;

        /// <summary>
        ///     gets or sets the config manager
        /// </summary>
        [ServiceDependency(Required = true)]
        public IConfigDBManager ConfigDBManager
        {
            // Injected by the service model; GetPrerequisites reads ConfigDB from it twice, once
            // for the prerequisite and once for the offline-token test.
            get; set;
        }

        /// <summary>
        /// gets or sets the configuration manager
        /// </summary>
        [ServiceDependency(Required = true)]
        public Framework.ConfigurationModel.IConfigurationManager ConfigurationManager
        {
            // Injected by the service model; it is the only input the IamEnvironment is built
            // from.
            get; set;
        }
        
        /// <summary>
        /// Cache behind the IamEnvironment property, so GetPrerequisites and the prerequisite it
        /// creates share one environment object.
        /// </summary>
        private IIamEnvironment iamEnvironment;
        /// <summary>
        /// gets or sets the IamEnvironment Object
        /// </summary>
        private IIamEnvironment IamEnvironment
        {
            // There is no setter, so the cached environment cannot be replaced from outside.
            get
            {
                // Built on first access from whatever ConfigurationManager holds at that moment,
                // then reused on every later access.
                return iamEnvironment ?? (iamEnvironment = new IamEnvironment(ConfigurationManager));
            }
        }

        /// <summary>
        ///     examples of the prerequisites
        /// </summary>
        /// <remarks>
        ///     keep in mind that the component ID, that you provide, is not validated against the
        ///     file containing the component configuration, so you have to make sure to provide the correct ID, otherwise the
        ///     component functionality will not be locked.
        ///     The purpose of this class is to provide a basic framework for all of your prerequisites checks while also providing a default
        ///     prerequisite for the default data provider.
        /// </remarks>
        private readonly IList<Prerequisite> prerequisites = new List<Prerequisite>();

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Object"></see> class.
        /// </summary>
        /// <param name="workItem"></param>
        public PrerequisitesEntryPoint([ServiceDependency] WorkItem workItem)
        {
            // hack
            if (workItem != null)
            {
                this.workItem = workItem;

                // Same component id as the prerequisite in GetPrerequisites, with an empty lock
                // list at construction; RvIsAllowedPrerequisite fills IsFulfilled in its own
                // constructor.
                Prerequisite rvIsAllowedPrerequisite = new RvIsAllowedPrerequisite(
                    "B0000476",
                    new List<string>());

                // The context-link key is added after construction, so it is the only key this
                // prerequisite lists for locking on failure.
                rvIsAllowedPrerequisite.FunctionKeysToLockOnFailure.Add(
                    @"Torderel.Security.AccessManagement.AdministrationPlugIn.ContextLink1_BV1");

                this.prerequisites.Add(rvIsAllowedPrerequisite);
            }
        }

        /// <summary>
        /// gets a list of prerequisites
        /// </summary>
        /// <returns></returns>
        public IList<Prerequisite> GetPrerequisites()
        {
            // [RNI #20814] Restriction der Benutzung des Rechteverwalters bei offline mit Token
            Torderel.Arbeitsplatz.Core.PlugIns.Prerequisite IsActiveAndOfflineModusActivePrerequisite = new RvIsActiveAndOfflineModusActivePrerequisite(
                // prerequisite bei nicht erfüllen einen Funktionsschlüssel sperren
                "B0000476",
                new List<string>
                {
                    @"Torderel.Security.AccessManagement.PolicyAdministration.ContentPage"
                },
                // IamEnvironment, um prüfen zu können, ob Hauptsystem der IamApp aktiv ist?
                IamEnvironment,
                // ConfigDB, um Offline-Token der IamApp holen zu können?
                this.ConfigDBManager.ConfigDB);
            
            // Ist das Hauptsystem der IamApp aktiv und kann man den Offline-Token nicht verwenden?
            if (this.IamEnvironment.PolicyManagementActive() &&
                !this.IamEnvironment.CanUseOfflineToken(this.ConfigDBManager.ConfigDB))
            {
                // dann ist der Rechteverwalter verwendbar
                IsActiveAndOfflineModusActivePrerequisite.IsFulfilled = true;
            }

            // alle Prerequisites zurückgeben
            this.prerequisites.Add(IsActiveAndOfflineModusActivePrerequisite);

            // Returns the stored list itself rather than a copy, so the prerequisite added above
            // stays in the instance's list.
            return this.prerequisites;
        }
    }
}
