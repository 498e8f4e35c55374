/*
 * The users page: the subjects and the rights of the selected one per resource. The selected
 * subject is the main tab's current user subject. Its commands change the selected right (effect,
 * restriction values) through the policy administration service and show the page anew.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.Security.Authorization;
using Torderel.Framework.StateModel;
using Torderel.Security.AccessManagement.DataContracts;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
    public sealed class UserTabeWorkItem : TabeWorkItem
    {
        public const string CurrentUserSubjectIdKey = "Torderel.Security.AccessManagement.CurrentUserSubjectId";

        /// <summary>
        /// The State key of the right (a row of the policy overview's rights) selected on the page.
        /// </summary>
        public const string SelectedRightKey = "Torderel.Security.AccessManagement.SelectedRight";

        /// <summary>
        /// The State key of the ordinal entry the dialog shows and, when confirmed, returns.
        /// </summary>
        public const string OrdinalEntryKey = "Torderel.Security.AccessManagement.OrdinalEntry";

        private const string OrdinalEntryDialogId = "Torderel.Security.AccessManagement.PolicyAdministration.Presentation.OrdinalEntryDialog";

        public UserTabeWorkItem()
            : base("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.UserTabeViewNew")
        {
        }

        /// <summary>
        /// Selects the current subject again, e.g. after the page was bound anew.
        /// </summary>
        public void RefreshCurrentSubject()
        {
            this.State[CurrentUserSubjectIdKey] = this.State[CurrentUserSubjectIdKey];
        }

        [StateChanged(CurrentUserSubjectIdKey)]
        public void OnCurrentUserSubjectIdChanged(object sender, StateChangedEventArgs e)
        {
            this.Parent.State[CurrentUserSubjectIdKey] = e.NewValue;
        }

        public void OnResourceDeny()
        {
            this.ChangeRight((subjectId, resourceId, right) =>
            {
                this.PolicyAdministrationManager.SetRight(subjectId, resourceId, Effect.Deny, false);
            });
        }

        public void OnResourcePermit(bool restricted)
        {
            this.ChangeRight((subjectId, resourceId, right) =>
            {
                this.PolicyAdministrationManager.SetRight(subjectId, resourceId, Effect.Permit, restricted);
            });
        }

        public void OnResourceRemovePermit()
        {
            this.ChangeRight((subjectId, resourceId, right) =>
            {
                this.PolicyAdministrationManager.RemoveRight(subjectId, resourceId, Effect.Permit);
            });
        }

        public void OnResourceRemoveDeny()
        {
            this.ChangeRight((subjectId, resourceId, right) =>
            {
                this.PolicyAdministrationManager.RemoveRight(subjectId, resourceId, Effect.Deny);
            });
        }

        public void OnResourceRemoveRightsOfChildren()
        {
            this.ChangeRight((subjectId, resourceId, right) =>
            {
                this.PolicyAdministrationManager.RemoveRightsOfChildren(subjectId, resourceId);
            });
        }

        /// <summary>
        /// Adds the restriction values entered in the ordinal-entry dialog to the selected right.
        /// </summary>
        public void OnNewOrdinalEntry()
        {
            this.ChangeRight((subjectId, resourceId, right) =>
            {
                var entry = new OrdinalDialogResult(EffectOf(right), new Collection<ResourceParameterValue>(),
                    new Collection<ResourceParameterValue>());
                this.ChangeOrdinalEntry(subjectId, resourceId, this.ShowOrdinalDialog(entry));
            });
        }

        /// <summary>
        /// Replaces the selected right's restriction values by those edited in the ordinal-entry dialog.
        /// </summary>
        public void OnChangeOrdinalEntry()
        {
            this.ChangeRight((subjectId, resourceId, right) =>
            {
                var values = RestrictionValuesOf(right);
                this.ChangeOrdinalEntry(subjectId, resourceId, this.ShowOrdinalDialog(new OrdinalDialogResult(EffectOf(right), values, values)));
            });
        }

        public void OnDeleteOrdinalEntry()
        {
            this.ChangeRight((subjectId, resourceId, right) =>
            {
                var entry = new OrdinalDialogResult(EffectOf(right), RestrictionValuesOf(right), new Collection<ResourceParameterValue>());
                this.ChangeOrdinalEntry(subjectId, resourceId, entry);
            });
        }

        /// <summary>
        /// The right's restriction values; none on a resource where the subject has no right (the page
        /// lists it without values).
        /// </summary>
        private static Collection<ResourceParameterValue> RestrictionValuesOf(DataRow right)
        {
            return ResourceParameterValue.Parse(right["RestrictionValues"] as string);
        }

        private static Effect EffectOf(DataRow right)
        {
            return Equals(right["Effect"], Common.Effect_Deny) ? Effect.Deny : Effect.Permit;
        }

        /// <summary>
        /// Changes the right of the page's selected subject on its selected resource and shows the page anew.
        /// </summary>
        private void ChangeRight(Action<string, string, DataRow> change)
        {
            var right = this.State[SelectedRightKey] as DataRow;
            if (right != null)
            {
                change((string)right["SubjectId"], (string)right["ResourceId"], right);
                this.Reload();
            }
        }

        private void ChangeOrdinalEntry(string subjectId, string resourceId, OrdinalDialogResult entry)
        {
            if (entry != null)
            {
                this.PolicyAdministrationManager.ChangeRestrictionValues(subjectId, resourceId, entry.Effect,
                    entry.OldResourceParameterValues, entry.NewResourceParameterValues);
            }
        }

        /// <summary>
        /// Shows the ordinal-entry dialog with the entry; the entered one, or null when it was cancelled.
        /// </summary>
        private OrdinalDialogResult ShowOrdinalDialog(OrdinalDialogResult entry)
        {
            this.State[OrdinalEntryKey] = entry;
            var workspaceManager = this.Services.Get<IWorkspaceManager>(true);
            var workspace = workspaceManager.AddNewWorkspace(null, "Torderel.Framework.PresentationModel.Workspaces.SdiWorkspace", this);
            var dialog = this.Services.Get<ISmartPartManager>(true).AddNewSmartPart(OrdinalEntryDialogId, OrdinalEntryDialogId, this);
            workspace.Show(dialog);
            workspaceManager.RemoveWorkspace(workspace, this);
            this.Items.Remove(dialog);
            var result = (OrdinalDialogResult)this.State[OrdinalEntryKey];
            return result == entry ? null : result;
        }
    }
}
