/*
 * Stand-in for the workplace host's contexts: a content page (its visualizer work item) with its
 * active objects, and the contracts the host drives the page and the quick info of its active
 * object through.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Torderel.Arbeitsplatz.Core.Business;

namespace Torderel.Arbeitsplatz.Core.Context
{
    public interface IContext
    {
        void RefreshData();

        IEnumerable<IActiveObjectContext> GetActiveObjects();

        void ActivateActiveObjects(ActiveObjectContext activeObject);
    }

    public interface IContextMasterService
    {
        IContext ActiveContext { get; }

        void RemoveContext(IContext context);
    }

    /// <summary>
    /// A content page the host opens: it is initialised, shown, loaded off the user interface
    /// thread and bound on it.
    /// </summary>
    public interface IContextContentVisualizer
    {
        ActionContextInfo ActionContextInfo { get; }

        string ExecuteKey { get; }

        void BindData(object data);

        bool IsLicenseAvailable();

        void OnContentActivated();

        void OnContextClosing(CancelEventArgs arguments);

        void OnActiveObjectChangeCompleted();

        void OnError(Exception exception);

        object PrepareLoadDataAsync(CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken);

        object LoadDataAsync(object promptUiBeforeLoadDataResult, CompanyStructuresDetails companyStructuresDetails, CancellationToken cancellationToken);

        string GetTitle();

        void Init(IContext context);

        void Show(string workspaceKey);
    }

    public interface IContextItemVisualizer
    {
    }

    /// <summary>
    /// The details of a page's active object, shown in the quick-info workspace: initialised and
    /// shown once, then loaded off the user interface thread and bound on it for each change of the
    /// active objects.
    /// </summary>
    public interface IQuickInfoVisualizer
    {
        void Init(IContext context);

        void Show(string workspaceKey);

        void ShowLoadPrompt();

        object LoadDataAsync(IReadOnlyList<IActiveObjectContext> activeObjects, CancellationToken cancellationToken);

        string GetDetailTitle();

        void BindData(object data);

        void HidePrompt();

        void OnError(Exception exception);

        void OnContextClosing(CancelEventArgs arguments);
    }

    public interface IQuickInfoManager
    {
        /// <summary>
        /// Shows the quick info of the active page's active object, and from then on follows it.
        /// </summary>
        void ShowQuickInfo();
    }

    /// <summary>
    /// The commands of a page: the owner and the handler whose [ActionTarget] methods run them.
    /// </summary>
    public class ActionContextInfo
    {
        public ActionContextInfo(object owner, object handler)
        {
            this.Owner = owner;
            this.Handler = handler;
        }

        public object Owner { get; }

        public object Handler { get; }
    }

    public class ContextContentExceptionTicketInfos
    {
        public string ComponentName { get; set; }

        public string ExceptionTicketName { get; set; }
    }

    public class ContextContentServiceKontaktInfos
    {
        public string ComponentId { get; set; }
    }

    public class CompanyStructuresDetails
    {
    }

    public class BeforeLoadDataParameter
    {
    }

    public enum StatusBarSection
    {
        None,
        MandantId,
        DataPath
    }
}
