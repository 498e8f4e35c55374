/*
 * Answers whether the authorization service grants the application request for resource B0000549,
 * asking the service at most once and keeping the answer in a static nullable flag shared by all
 * callers.
 */
namespace Torderel.Security.Dcpm.DapEntryPlugIn
{
    using Torderel.Framework.Security.Authorization;
    using Torderel.Framework.Security;
    using Torderel.Framework.WorkItemModel;

    internal static class ApplicationAccess
    {
        #region Static Fields

        private static readonly object SyncObject = new object();

        private static bool? isAllowed;

        #endregion

        #region Public Methods

        public static bool IsAllowed(WorkItem workItem)
        {
            if (!isAllowed.HasValue)
            {
                // The second HasValue test inside the lock stops two threads that both saw no
                // value from querying the service twice.
                lock (SyncObject)
                {
                    if (!isAllowed.HasValue)
                    {
                        var authorizationService = workItem.RootWorkItem.Services.Get<IAuthorizationService>(true);
                        var resourceInfo =
                            ResourceInfo.CreateResourceInfoForApplicationRequest("B0000549");
                        try
                        {
                            isAllowed = authorizationService.IsAllowed(resourceInfo);
                        }
                        catch (ApplicationAccessDeniedException)
                        {
                            // A denial exception is cached as false, so later calls return false
                            // without asking the service again.
                            isAllowed = false;
                            return false;
                        }
                    }
                }
            }

            if (!isAllowed.HasValue)
            {
                return false;
            }

            return isAllowed.Value;
        }

        #endregion
    }
}
