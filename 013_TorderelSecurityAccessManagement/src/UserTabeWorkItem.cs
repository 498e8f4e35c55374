/*
 * The users page: the subjects and the rights of the selected one per resource. The selected
 * subject is the main tab's current user subject.
 */
using System;
using Torderel.Framework.StateModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
    public sealed class UserTabeWorkItem : TabeWorkItem
    {
        public const string CurrentUserSubjectIdKey = "Torderel.Security.AccessManagement.CurrentUserSubjectId";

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

        // Granting, denying and removing rights and the restriction values come with the page's commands.

        public void OnResourceDeny()
        {
            throw new NotSupportedException();
        }

        public void OnResourcePermit(bool restricted)
        {
            throw new NotSupportedException();
        }

        public void OnResourceRemovePermit()
        {
            throw new NotSupportedException();
        }

        public void OnResourceRemoveDeny()
        {
            throw new NotSupportedException();
        }

        public void OnResourceRemoveRightsOfChildren()
        {
            throw new NotSupportedException();
        }

        public void OnNewOrdinalEntry()
        {
            throw new NotSupportedException();
        }

        public void OnChangeOrdinalEntry()
        {
            throw new NotSupportedException();
        }

        public void OnDeleteOrdinalEntry()
        {
            throw new NotSupportedException();
        }
    }
}
