/*
 * The base of the identity management's content pages of the workplace: Show builds the page's
 * view (titled by the page), the data is loaded off the user interface thread and bound into the
 * state its controller reads; a page has no licence of its own. The selected objects become the
 * context's active objects, and the names dialog serves the pages' new and edit commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    public abstract class ContentPageWorkItem : UIWorkItem, IContextContentVisualizer
    {
        public ActionContextInfo ActionContextInfo
        {
            get { return new ActionContextInfo(this, this); }
        }

        public abstract string ExecuteKey { get; }

        protected IContext Context { get; private set; }

        protected IIamManager IamManager
        {
            get { return this.Services.Get<IIamManager>(true); }
        }

        protected abstract string ViewId { get; }

        public virtual void Init(IContext context)
        {
            this.Context = context;
        }

        public bool IsLicenseAvailable()
        {
            return true;
        }

        public virtual void Show(string workspaceKey)
        {
            var view = (SmartPartBase)this.Services.Get<ISmartPartManager>(true).AddNewSmartPart(this.ViewId, this.ViewId, this);
            view.Title = this.GetTitle();
            this.Workspaces[workspaceKey].Show(view);
        }

        public virtual object PrepareLoadDataAsync(CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken)
        {
            return null;
        }

        public abstract object LoadDataAsync(object promptUiBeforeLoadDataResult, CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken);

        public abstract void BindData(object data);

        public abstract string GetTitle();

        public void OnError(Exception exception)
        {
            throw new AggregateException(exception);
        }

        public void OnContentActivated()
        {
        }

        public void OnContextClosing(CancelEventArgs arguments)
        {
        }

        public void OnActiveObjectChangeCompleted()
        {
        }

        /// <summary>
        /// Makes the selected objects (their data by name) the context's active objects of the key.
        /// </summary>
        protected void Activate(string key, IDictionary<string, string> data)
        {
            var activeObject = new ActiveObjectContext { Key = key, Type = "BROWSING" };
            foreach (var pair in data)
            {
                activeObject.Data[pair.Key] = pair.Value;
            }
            this.Context.ActivateActiveObjects(activeObject);
        }

        /// <summary>
        /// Asks for a person's names; the dialog tells whether they were saved.
        /// </summary>
        protected NamesDialogWorkItem RunNamesDialog(string firstName, string lastName)
        {
            var dialog = this.WorkItems.AddNew<NamesDialogWorkItem>();
            dialog.FirstName = firstName;
            dialog.LastName = lastName;
            dialog.Run();
            dialog.Terminate();
            return dialog;
        }
    }
}
