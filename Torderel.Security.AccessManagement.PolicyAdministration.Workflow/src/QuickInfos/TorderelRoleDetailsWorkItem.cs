/*
 * Drives the role quick-info panel. Init stores the context, resolves three services and creates
 * two restriction-value tables. Show starts the four tab work items, shows the main view and
 * empties those tables. LoadDataAsync resolves the selected role from the context, has the policy
 * manager add its history and subjects, and turns it into a PolicyOverview dataset. BindData then
 * puts each of the dataset's tables into its tab's State. ResourceSelectedInDetails fills a
 * restriction-value table for a picked resource row. The role id and role are cached and dropped
 * when the context names another role.
 */
namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow.QuickInfos
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using Torderel.Arbeitsplatz.Core.Business;
    using Torderel.Arbeitsplatz.Core.Context;
    using Torderel.Framework.ActionModel;
    using Torderel.Framework.Collections;
    using Torderel.Framework.Diagnostics;
    using Torderel.Framework.Messages;
    using Torderel.Framework.PresentationModel;
    using Torderel.Framework.PresentationModel.SmartParts;
    using Torderel.Framework.WorkItemModel;
    using Torderel.Security.AccessManagement.Authorization;
    using Torderel.Security.AccessManagement.DataContracts;
    using Torderel.Security.AccessManagement.Interfaces;
    using Torderel.Security.AccessManagement.MessageContracts;
    using Torderel.Security.AccessManagement.PolicyAdministration.Data;
    using Torderel.Security.AccessManagement.PolicyManagement;
    using Torderel.Security.Iam.InternalContracts;

    /// <summary>
    /// Represent Workitem to load and bind Torderel-Role-Details.
    /// </summary>
    [ActionContext("Quickinfo")]
    [WorkItem("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.RoleDetailsWorkItem")]
    public class TorderelRoleDetailsWorkItem :
        UIWorkItem,
        IQuickInfoVisualizer,
        ITorderelRoleDetailsWorkItem
    {
        #region FIELDS

        /// <summary>
        /// Restriction-value table for selected rows whose Tabe column is not "UT". It is created
        /// in Init, emptied by Show and BindData, and disposed in OnContextClosing.
        /// </summary>
        private DataTable obValuesDetailsForResourceTabe;

        /// <summary>
        /// Restriction-value table for selected rows whose Tabe column is "UT". It has the same
        /// lifetime as the resource table, but BindData does not reset it.
        /// </summary>
        private DataTable obValuesDetailsForUserTabe;

        private ISmartPart currentSmartPart;

        private Torderel.Security.AccessManagement.Interfaces.IPolicyManager policyManager;

        private IPolicyAdministrationManager policyAdministrationManager;

        private ISmartPartManager smartPartManager;

        private TorderelRoleDetailsCommonWorkItem roleDetailsCommonWorkItem;

        private TorderelRoleDetailsHistoryWorkItem roleDetailsHistoryWorkItem;

        private TorderelRoleDetailsResourcesWorkItem roleDetailsResourcesWorkItem;

        private TorderelRoleDetailsSubjectsWorkItem roleDetailsSubjectsWorkItem;

        /// <summary>
        /// Smart parts of the four tab work items, published to State under "SmartParts". The
        /// property below creates the list on first access.
        /// </summary>
        private IList<ISmartPart> torderelRoleDetailsWorkItemSmartParts;

        /// <summary>
        /// Cached role id. Null, empty and "Empty" all count as no selection, and any of them makes
        /// the property take the id from the context again.
        /// </summary>
        private string selectedTorderelRoleId;

        /// <summary>
        /// Cached role fetched for the cached id. It is reset to null when the context yields a
        /// different id, so the next read asks the policy manager again.
        /// </summary>
        private TorderelRole selectedTorderelRole;

        /// <summary>
        /// Context given to Init. Every read of SelectedTorderelRoleId resolves the id from it
        /// afresh.
        /// </summary>
        private IContext ownContext;

        #endregion

        #region PROPERTIES

        private IList<ISmartPart> TorderelRoleDetailsWorkItemSmartParts
        {
            get
            {
                if (this.torderelRoleDetailsWorkItemSmartParts == null)
                {
                    this.torderelRoleDetailsWorkItemSmartParts = new List<ISmartPart>();
                }

                return this.torderelRoleDetailsWorkItemSmartParts;
            }
        }

        /// <summary>
        /// Gets the SelectedTorderelRoleId
        /// </summary>
        private string SelectedTorderelRoleId
        {
            get
            {
                // With no usable cached id, the context's id is stored as is and the cached role
                // is left untouched on this path.
                if (string.IsNullOrEmpty(this.selectedTorderelRoleId) || "Empty".Equals(this.selectedTorderelRoleId))
                {
                    this.selectedTorderelRoleId = this.GetSelectedTorderelRoleID(this.ownContext);
                    return this.selectedTorderelRoleId;
                }

                // The context is read on every access so that a change of selection is noticed.
                // Example: cached "R1" and context "R2" drops the cached role and stores "R2";
                // cached "R1" and context "R1" changes nothing.
                var contextId = this.GetSelectedTorderelRoleID(this.ownContext);
                if (!this.selectedTorderelRoleId.Equals(contextId))
                {
                    this.selectedTorderelRole = null;
                    this.selectedTorderelRoleId = contextId;
                }

                return this.selectedTorderelRoleId;
            }
        }

        /// <summary>
        /// Cached Property from TorderelRole with id SelectedTorderelRoleId
        /// </summary>
        private TorderelRole SelectedTorderelRole
        {
            get
            {
                // Each use of the id property here re-reads the context, so the filter below
                // always uses the current id.
                if (this.SelectedTorderelRoleId.Equals("Empty"))
                {
                    return null;
                }

                if (this.selectedTorderelRole == null && !string.IsNullOrEmpty(this.SelectedTorderelRoleId))
                {
                    var request = new GetTorderelRolesRequest(new TorderelRoleFilter(this.SelectedTorderelRoleId), false);

                    var resultOfRequest = this.policyManager.GetTorderelRoles(request);

                    // A Failure or Warning result leaves the cache null, so the next access sends
                    // the request again. Only other result categories store the first returned
                    // role.
                    if (resultOfRequest.Result.ResultCategory != ResultCategoryTypes.Failure
                        && resultOfRequest.Result.ResultCategory != ResultCategoryTypes.Warning)
                    {
                        // FirstOrDefault returns null if TorderelRoles is empty
                        this.selectedTorderelRole = resultOfRequest.TorderelRoles.FirstOrDefault();
                    }
                }

                return this.selectedTorderelRole;
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Bind the datatable to the controller so it can be showned. this method only glues data together
        /// </summary>
        /// <param name="selectedRow">selected Datatable-Row</param>
        public void ResourceSelectedInDetails(DataRow selectedRow)
        {
            // A null row throws from Guard before any column is read.
            Torderel.Framework.Diagnostics.Guard.ArgumentNotNull(selectedRow, "selectedRow");

            // A row that lacks any of the five needed columns is logged and ignored, leaving both
            // tables and State unchanged.
            if (!this.CheckDataRowWithRoleDetails(selectedRow))
            {
                return;
            }

            // The Tabe value picks the target table: "UT" fills the user table and every other
            // value fills the resource table. Both branches publish under the same State key, so
            // the view shows whichever table was handled last.
            if (selectedRow["Tabe"].ToString().Equals("UT"))
            {
                // Only rows typed Common.ResourceTypeOrdinal, which FillDataSet writes for data
                // resources, load restriction values. Program and function rows empty the table
                // instead.
                if (selectedRow["ResourceType"].ToString() == Common.ResourceTypeOrdinal)
                {
                    this.policyAdministrationManager.ObValuesDetailsToDataTable(selectedRow["TorderelRoleIdentifier"].ToString(), selectedRow["ResourceUri"].ToString(), selectedRow["effekt"].ToString(), this.obValuesDetailsForUserTabe);
                }
                else
                {
                    // Columns are cleared as well as rows, so a non-data resource leaves an empty
                    // grid with no schema rather than the previous resource's values.
                    this.obValuesDetailsForUserTabe.Clear();
                    this.obValuesDetailsForUserTabe.Columns.Clear();
                }

                this.State["Torderel.Security.AccessManagement.TorderelRoleDetailsResourceRightOBs"] = this.obValuesDetailsForUserTabe;
            }
            else
            {
                if (selectedRow["ResourceType"].ToString() == Common.ResourceTypeOrdinal)
                {
                    this.policyAdministrationManager.ObValuesDetailsToDataTable(selectedRow["TorderelRoleIdentifier"].ToString(), selectedRow["ResourceUri"].ToString(), selectedRow["effekt"].ToString(), this.obValuesDetailsForResourceTabe);
                }
                else
                {
                    this.obValuesDetailsForResourceTabe.Clear();
                    this.obValuesDetailsForResourceTabe.Columns.Clear();
                }

                this.State["Torderel.Security.AccessManagement.TorderelRoleDetailsResourceRightOBs"] = this.obValuesDetailsForResourceTabe;
            }
        }

        /// <summary>
        /// Check if DataRow have all the needed columns Column
        /// </summary>
        /// <param name="dataRow">Row to check</param>
        /// <returns>DataRow have all the needed columns</returns>
        private bool CheckDataRowWithRoleDetails(DataRow dataRow)
        {
            // Columns are checked in a fixed order, and only the first missing one is logged
            // before false is returned.
            if (!dataRow.ContainsColumn("Tabe"))
            {
                Tracer.Error("Torderel.Security.AccessManagement", "ResourceSelectedInDetails: DataRow doesn't contain Column 'Tabe'");
                return false;
            }

            if (!dataRow.ContainsColumn("ResourceType"))
            {
                Tracer.Error("Torderel.Security.AccessManagement", "ResourceSelectedInDetails: DataRow doesn't contain Column 'ResourceType'");
                return false;
            }

            if (!dataRow.ContainsColumn("TorderelRoleIdentifier"))
            {
                Tracer.Error("Torderel.Security.AccessManagement", "ResourceSelectedInDetails: DataRow doesn't contain Column 'TorderelRoleIdentifier'");
                return false;
            }

            if (!dataRow.ContainsColumn("ResourceUri"))
            {
                Tracer.Error("Torderel.Security.AccessManagement", "ResourceSelectedInDetails: DataRow doesn't contain Column 'ResourceUri'");
                return false;
            }

            if (!dataRow.ContainsColumn("effekt"))
            {
                Tracer.Error("Torderel.Security.AccessManagement", "ResourceSelectedInDetails: DataRow doesn't contain Column 'effekt'");
                return false;
            }

            return true;
        }

        #endregion

        #region QUICKINFO

        /// <summary>
        /// See IQuickInfoVisualizer.Init()
        /// </summary>
        /// <param name="context">the pluggable context</param>
        public void Init(IContext context)
        {
            // Registers this instance in Items under ITorderelRoleDetailsWorkItem before anything
            // else is set up.
            this.Items.RegisterDependency(typeof(ITorderelRoleDetailsWorkItem), null, this);

            // Services are resolved here, so Init must run before any load, bind or selection call
            // that uses them.
            this.policyManager = this.Services.Get<Torderel.Security.AccessManagement.Interfaces.IPolicyManager>(true);
            this.smartPartManager = this.Services.Get<ISmartPartManager>(true);
            this.policyAdministrationManager = this.Services.Get<IPolicyAdministrationManager>(true);

            // Both tables must exist before Show, because ClearDetails uses them without a null
            // check. They share one table name and use the current culture.
            this.obValuesDetailsForResourceTabe = new DataTable("ObValuesForDetails");
            this.obValuesDetailsForResourceTabe.Locale = System.Globalization.CultureInfo.CurrentCulture;
            this.obValuesDetailsForUserTabe = new DataTable("ObValuesForDetails");
            this.obValuesDetailsForUserTabe.Locale = System.Globalization.CultureInfo.CurrentCulture;

            // The context is only stored here; the role id is resolved from it on first use.
            this.ownContext = context;
        }

        /// <inheritdoc/>
        public string GetTitle()
        {
            return Common.Header_DetailsTorderelRole;
        }

        /// <inheritdoc/>
        public void Show(string workspaceKey)
        {
            // create the sub work items, but only if they were necessary
            this.CreateAndStartWorkItems(workspaceKey);

            // The tables are emptied after the views are shown, so restriction values from an
            // earlier role are not carried into the new display.
            this.ClearDetails();
        }

        /// <inheritdoc/>
        public ActionContextInfo ActionContextInfo { get; }

        /// <inheritdoc/>
        public void ShowLoadPrompt()
        {
        }

        /// <inheritdoc/>
        public object LoadDataAsync(IReadOnlyList<IActiveObjectContext> activeObjects, CancellationToken cancellationToken)
        {
            var returnValue = default(QuickInfoData);

            // With no selected role, or the "Empty" marker, four new empty typed tables are
            // returned. BindData therefore always gets non-null tables, and no role is fetched.
            if (string.IsNullOrEmpty(this.SelectedTorderelRoleId) || this.SelectedTorderelRoleId.Equals("Empty"))
            {
                returnValue.HistoryDataTable = new PolicyOverview.TorderelRoleHistoryUserTabeDataTable();
                returnValue.BaseRulesDataTable = new PolicyOverview.TorderelRoleBaseRulesUserTabeDataTable();
                returnValue.CommonDataTable = new PolicyOverview.TorderelRoleCommonUserTabeDataTable();
                returnValue.SubjectsDataTable = new PolicyOverview.TorderelRoleSubjectsUserTabeDataTable();
            }
            else
            {
                // call policyAdministrationManager to get datatable for the controller
                var data = this.GetDataForDetails();

                returnValue.HistoryDataTable = data.TorderelRoleHistoryUserTabe;
                returnValue.BaseRulesDataTable = data.TorderelRoleBaseRulesUserTabe;
                returnValue.SubjectsDataTable = data.TorderelRoleSubjectsUserTabe;
                returnValue.CommonDataTable = data.TorderelRoleCommonUserTabe;
            }

            return returnValue;
        }

        /// <inheritdoc/>
        public string GetDetailTitle()
        {
            // Example: a role with Displayname "Sales" gives the role header, a colon, a space and
            // "Sales". With no role loaded, the text ends after the colon and space.
            string displayname = this.SelectedTorderelRole == null ? string.Empty : this.SelectedTorderelRole.Displayname;
            return string.Format("{0}: {1}", Common.Header_DetailsTorderelRole, displayname);
        }

        /// <inheritdoc/>
        public void BindData(object data)
        {
            // The cast expects the value returned by LoadDataAsync. The four sub work items must
            // already exist, so Show has to run before BindData.
            var quickInfoData = (QuickInfoData)data;

            // glue all data to the controller
            this.roleDetailsHistoryWorkItem.State["Torderel.Security.AccessManagement.TorderelRoleDetailsHistory"] = quickInfoData.HistoryDataTable;
            this.roleDetailsResourcesWorkItem.State["Torderel.Security.AccessManagement.TorderelRoleDetailsResources"] = quickInfoData.BaseRulesDataTable;
            this.roleDetailsSubjectsWorkItem.State["Torderel.Security.AccessManagement.TorderelRoleDetailsSubjects"] = quickInfoData.SubjectsDataTable;
            this.roleDetailsCommonWorkItem.State["Torderel.Security.AccessManagement.TorderelRoleDetailsCommon"] = quickInfoData.CommonDataTable;

            //clear tab details
            if (this.obValuesDetailsForResourceTabe != null)
            {
                // Only the resource restriction table is reset and republished here, so values
                // picked for the previous role's resource no longer appear.
                this.obValuesDetailsForResourceTabe.Clear();
                this.obValuesDetailsForResourceTabe.Columns.Clear();

                this.State["Torderel.Security.AccessManagement.TorderelRoleDetailsResourceRightOBs"] = this.obValuesDetailsForResourceTabe;
            }
        }

        /// <summary>
        /// Translate an Context into an real TorderelRoleID
        /// </summary>
        /// <param name="context">Context to translate</param>
        /// <returns>real TorderelRoleID</returns>
        private string GetSelectedTorderelRoleID(IContext context)
        {
            // Reading the id from the context is left wholly to the shared helper; this wrapper
            // only passes the context through.
            return InternalStaticMethods.GetIdentifierOfSelectedTorderelRole(context);
        }

        /// <inheritdoc/>
        public void HidePrompt()
        {
        }

        /// <inheritdoc/>
        public void ClearData()
        {
        }

        /// <inheritdoc/>
        public void OnContextClosing(CancelEventArgs arguments)
        {
            // Dispose the tables
            if (this.obValuesDetailsForUserTabe != null)
            {
                // The tables are disposed when the context closes and are recreated only if Init
                // runs again.
                this.obValuesDetailsForUserTabe.Dispose();
            }

            if (this.obValuesDetailsForResourceTabe != null)
            {
                this.obValuesDetailsForResourceTabe.Dispose();
            }
        }

        /// <inheritdoc/>
        public void SaveSettings()
        {
        }

        /// <inheritdoc/>
        public void OnError(Exception exception)
        {
            // A background load error is thrown again wrapped in an AggregateException, with the
            // original kept as its InnerException.
            throw new AggregateException("An exception occurred while asynchron loading data.", exception);
        }

        /// <inheritdoc/>
        public void OnCanceled()
        {
        }

        /// <summary>
        /// Get datatable from policyAdministrationManager to fill the base rules datatable for the controller
        /// </summary>
        /// <returns>datatable for TorderelRoleDetail</returns>
        private PolicyOverview GetDataForDetails()
        {
            // Reading the property resolves the current id and reuses the cached role when the
            // context still names the same id; otherwise it queries the policy manager.
            TorderelRole torderelRoleInContext = this.SelectedTorderelRole;

            if (torderelRoleInContext == null)
            {
                // With no role, a dataset holding just one error message row is returned. If
                // adding that row throws, the dataset is disposed before the exception propagates.
                var data = new PolicyOverview();

                try
                {
                    data.NewMessagesRow(MessageIds.NoDetailsForTorderelRolePa, MessageSeverity.Error);

                    return data;
                }
                catch
                {
                    data.Dispose();
                    throw;
                }
            }

            // FillDataSet reads Subjects and ChangeHistory from the role, so the policy manager is
            // asked to add them first; swapping these steps would fill the tables without them.
            this.policyManager.AddChangeHistoryAndSubjectsToTorderelRole(torderelRoleInContext);

            return this.FillDataSet(torderelRoleInContext);
        }

        /// <summary>
        /// Create the Datatable for the PolicyOverview
        /// </summary>
        /// <param name="torderelRole">TorderelRole from were the data should come</param>
        /// <returns>filled Datatable</returns>
        private PolicyOverview FillDataSet(TorderelRole torderelRole)
        {
            var policyOverview = new PolicyOverview();
            try
            {
                // Identity subjects become user rows with given name, surname and activity state.
                // Group subjects follow as group rows whose three extra fields are empty.
                foreach (TorderelIdentityRepresent diRepresent in torderelRole.Subjects.TorderelIdentityRepresents)
                {
                    var state = GetStateOfTorderelIdentity(diRepresent);
                    policyOverview.NewTorderelRoleSubjectsRow(SubjectTypes.User, torderelRole.Identifier, diRepresent.TorderelIdentityDisplayname, diRepresent.Givenname, diRepresent.Surname, state);
                }

                foreach (TorderelGroupRepresent dgRepresent in torderelRole.Subjects.TorderelGroupRepresents)
                {
                    policyOverview.NewTorderelRoleSubjectsRow(SubjectTypes.Group, torderelRole.Identifier, dgRepresent.Displayname, string.Empty, string.Empty, string.Empty);
                }

                foreach (BasePolicy basePolicy in torderelRole.BasePolicies)
                {
                    // Policies whose resource id is not found in the resource trees are skipped,
                    // so the base-rules table can hold fewer rows than BasePolicies.
                    ResourceNode resourceNode = ResourceTreesContainer.FindNodeByResourceId(basePolicy.MainRule.Resource.Identifier);
                    if (resourceNode != null)
                    {
                        string resourcePath = resourceNode.ResourcePath;

                        // Checks run in the order program, function, data resource; the first
                        // match wins, and a resource matching none gets an empty type. Only the
                        // data-resource type later enables restriction values in
                        // ResourceSelectedInDetails.
                        string resourceType = resourceNode.ResourceDescriptionEntry.IsProgram() ? Common.ResourceTypeProgram : resourceNode.ResourceDescriptionEntry.IsFunction() ? Common.ResourceTypeFunction : resourceNode.ResourceDescriptionEntry.IsDataResource() ? Common.ResourceTypeOrdinal : string.Empty;
                        string resourceUri = resourceNode.Identifier;

                        AccessRightEffect effect;
                        // A restricted rule is always shown as existing and restricted, whatever
                        // its Effect. Otherwise Permit means the right exists and any other effect
                        // means it is deleted. Example: Restricted true with a non-permit effect
                        // gives RightExists | Restricted.
                        if (basePolicy.MainRule.Restricted)
                        {
                            effect = AccessRightEffect.RightExists | AccessRightEffect.Restricted;
                        }
                        else
                        {
                            effect = basePolicy.MainRule.Effect == Torderel.Framework.Security.Authorization.Effect.Permit ? AccessRightEffect.RightExists : AccessRightEffect.RightIsDeleted;
                        }

                        // The resource display name is trimmed of leading and trailing whitespace
                        // before it is stored.
                        policyOverview.NewTorderelRoleBaseRulesRow(basePolicy.MainRule.Resource.Displayname.Trim(), torderelRole.Identifier, effect, resourcePath, resourceType, resourceUri);
                    }
                }

                if (torderelRole.ChangeHistory.ChangeEntries.Any())
                {
                    foreach (ChangeEntry changeEntry in torderelRole.ChangeHistory.ChangeEntries)
                    {
                        // translate the enum from ChangeEntries
                        string changeText;
                        // Known entry types map to texts from Common. Any other type falls back to
                        // the ToString of the whole entry.
                        switch (changeEntry.ChangeEntryType)
                        {
                            case ChangeEntryType.Changed:
                                changeText = Common.ChangeEntry_Changed;
                                break;
                            case ChangeEntryType.Created:
                                changeText = Common.ChangeEntry_Created;
                                break;
                            case ChangeEntryType.ChangedByRightConverter:
                                changeText = Common.ChangeEntry_ChangedByRightConverter;
                                break;
                            case ChangeEntryType.Deactivated:
                                changeText = Common.ChangeEntry_Deaktivated;
                                break;
                            case ChangeEntryType.Activated:
                                changeText = Common.ChangeEntry_Activated;
                                break;
                            default:
                                changeText = changeEntry.ToString();
                                break;
                        }

                        // The timestamp is formatted with the current culture, and the last two
                        // columns always receive "-".
                        policyOverview.NewTorderelRoleHistoryRow(changeEntry.Description, torderelRole.Identifier, changeEntry.TorderelIdentityRepresent.TorderelIdentityDisplayname, changeEntry.Timestamp.ToString(System.Globalization.CultureInfo.CurrentCulture), changeText, "-", "-");
                    }
                }

                // The last column always gets the text "True", from true.ToString().
                policyOverview.NewTorderelRoleCommonRow(torderelRole.Displayname, torderelRole.Identifier, torderelRole.Description, true.ToString());

                return policyOverview;
            }
            catch
            {
                // Any failure disposes the partly filled dataset before rethrowing, so the caller
                // never gets a half-built one.
                policyOverview.Dispose();
                throw;
            }
        }

        /// <summary>
        /// <para>Get the State Description of an TorderelIdentity</para>
        /// </summary>
        /// <param name="diRepresent">TorderelIdentity to get the state from</param>
        /// <returns>State description of the TorderelIdentity</returns>
        private static String GetStateOfTorderelIdentity(TorderelIdentityRepresent diRepresent)
        {
            // If ActivityState is Active
            if (diRepresent.ActivityState == Torderel.Framework.Security.IdentityManagement.ActivityState.Activate)
            {
                // Only the Activate state counts as activated; every other activity state is
                // reported as deactivated.
                return Common.StateActivated;
            }
            else
            {
                // Else State is Inactive
                return Common.StateDeactivated;
            }
        }

        /// <summary>
        /// Clear all Details SmartParts, especialy when changing TorderelRoles
        /// </summary>
        private void ClearDetails()
        {
            // Rows and columns are both removed, so each table holds no schema until the next
            // fill.
            this.obValuesDetailsForResourceTabe.Clear();
            this.obValuesDetailsForResourceTabe.Columns.Clear();

            this.obValuesDetailsForUserTabe.Clear();
            this.obValuesDetailsForUserTabe.Columns.Clear();
        }

        /// <summary>
        /// Create and Start all Subworkitem, which handle Quickinfos Details, if these weren't existing already
        /// </summary>
        /// <param name="workspaceKey">workspace, where the Quickinfos details should show</param>
        private void CreateAndStartWorkItems(string workspaceKey)
        {
            // The list is filled anew on every Show, so it holds each tab's smart part once.
            this.TorderelRoleDetailsWorkItemSmartParts.Clear();

            // Add SmartPart to Quickinfo-Details-Control
            if (this.roleDetailsCommonWorkItem == null)
            {
                // Each sub work item is created only once and then kept in its field, but Run is
                // called on every Show, so each run repeats its smart part lookup.
                this.roleDetailsCommonWorkItem = this.WorkItems.AddNew<TorderelRoleDetailsCommonWorkItem>("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.RoleDetailsCommonWorkItem");
            }

            this.roleDetailsCommonWorkItem.Run();
            // Smart parts are appended in tab order: common, subjects, resources, history.
            this.TorderelRoleDetailsWorkItemSmartParts.Add(this.roleDetailsCommonWorkItem.SmartPart);

            // Add SmartPart to Quickinfo-Details-Control
            if (this.roleDetailsSubjectsWorkItem == null)
            {
                this.roleDetailsSubjectsWorkItem = this.WorkItems.AddNew<TorderelRoleDetailsSubjectsWorkItem>("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.RoleDetailsSubjectsWorkItem");
            }

            this.roleDetailsSubjectsWorkItem.Run();
            this.TorderelRoleDetailsWorkItemSmartParts.Add(this.roleDetailsSubjectsWorkItem.SmartPart);

            // Add SmartPart to Quickinfo-Details-Control
            if (this.roleDetailsResourcesWorkItem == null)
            {
                this.roleDetailsResourcesWorkItem = this.WorkItems.AddNew<TorderelRoleDetailsResourcesWorkItem>("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.RoleDetailsResourcesWorkItem");
            }

            this.roleDetailsResourcesWorkItem.Run();
            this.TorderelRoleDetailsWorkItemSmartParts.Add(this.roleDetailsResourcesWorkItem.SmartPart);

            // Add SmartPart to Quickinfo-Details-Control
            if (this.roleDetailsHistoryWorkItem == null)
            {
                this.roleDetailsHistoryWorkItem = this.WorkItems.AddNew<TorderelRoleDetailsHistoryWorkItem>("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.RoleDetailsHistoryWorkItem");
            }

            this.roleDetailsHistoryWorkItem.Run();
            this.TorderelRoleDetailsWorkItemSmartParts.Add(this.roleDetailsHistoryWorkItem.SmartPart);

            // The list is published under "SmartParts" before the main details view is fetched or
            // created.
            this.State["SmartParts"] = this.TorderelRoleDetailsWorkItemSmartParts;

            // As in the sub work items, a new main view is added only when the lookup for this
            // work item returns null.
            this.currentSmartPart = this.smartPartManager.GetSmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.TorderelRoleDetailsView", this) ??
                                    this.smartPartManager.AddNewSmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.TorderelRoleDetailsView", "Torderel.Security.AccessManagement.PolicyAdministration.Presentation.TorderelRoleDetailsView", this);

            // The workspace key must exist in Workspaces; the main view is shown there on every
            // call.
            this.Workspaces[workspaceKey].Show(this.currentSmartPart);
        }

        #endregion
    }
}
