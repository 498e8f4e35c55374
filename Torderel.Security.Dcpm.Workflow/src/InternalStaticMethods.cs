/*
 * Reads consultant numbers from the selected active objects of a context. Both helpers keep only
 * the active objects whose key is the content entry key and read the number stored in their data
 * under the consultant-number key. The single-value helper returns -1 when there is no usable
 * selection; the plural helper returns a deferred sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Security.Dcpm.Interface.Constants;

namespace Torderel.Security.Dcpm.Workflow
{
    /// <summary>
    /// A class that provides utility methods used within this assembly.
    /// </summary>
    internal static class InternalStaticMethods
    {
        /// <summary>
        /// Gets the consultant numbers of selected passwords
        /// </summary>
        /// <param name="context">Current program context</param>
        /// <returns>List of consultant numbers</returns>
        internal static IEnumerable<int> GetConsultantNumbersOfSelectedPasswords(IContext context)
        {
            // Returns null rather than an empty sequence when the context is null.
            return GetConsultantNumbersOfSelectedObject(context, GlobalConstants.ContentEntryTypeKey,
                GlobalConstants.ConsultantNumberActiveContextKey);
        }

        /// <summary>
        /// Callers treat any value below zero as no selection and test with &gt;= 0.
        /// </summary>
        internal static int GetConsultantNumberOfSelectedPassword(IContext context)
        {
            return GetConsultantNumberOfSelectedObject(context, GlobalConstants.ContentEntryTypeKey, GlobalConstants.ConsultantNumberActiveContextKey);
        }

        #region IEOHelper

        /// <summary>
        /// Gets the consultant numbers of selected object
        /// </summary>
        /// <param name="context">Current program context</param>
        /// <param name="objectKey">The object key of selected object</param>
        /// <param name="dataKey">The data key of selected object</param>
        /// <returns>List of consultant numbers</returns>
        private static IEnumerable<int> GetConsultantNumbersOfSelectedObject(IContext context, string objectKey, string dataKey)
        {
            if (context == null)
            {
                // Callers enumerating the result must check for null themselves.
                return null;
            }

            // Deferred: Int32.Parse runs only during enumeration and throws there on a value that
            // is not a number.
            return (from selectedObject in context.GetActiveObjects()
                    where selectedObject.Key == objectKey
                    select Int32.Parse(selectedObject.Data[dataKey]));
        }

        private static int GetConsultantNumberOfSelectedObject(IContext context, string objectKey, string dataKey)
        {
            // -1 stays the result when nothing matches or the data lacks the number.
            var result = -1;
            // The context is not checked for null here, unlike in the plural helper.
            // SingleOrDefault throws when two or more active objects carry the key.
            var selectedObject = context.GetActiveObjects().SingleOrDefault(x => x.Key == objectKey);
            if ( (selectedObject != null) && selectedObject.Data.ContainsKey(dataKey))
            {
                // The value "42" becomes 42. A null value becomes 0, which still passes the
                // callers' >= 0 checks.
                result = Convert.ToInt32(selectedObject.Data[dataKey]);
            }
            return result;
        }

        #endregion
    }
}
