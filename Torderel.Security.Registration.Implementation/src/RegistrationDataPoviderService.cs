/*
 * Reads office employee data from the local identity manager for the registration flow.
 * GetCurrentLawOfficeEmployee takes the Torderel id of the principal on the current thread, loads
 * that identity and picks the identifier of its Wma base identity. GetAllLawOfficeEmployees looks
 * up the Wma provider and loads every identity registered with it. Both parse the Wma identifier
 * to a long, with 0 for anything unparsable, and both trace exceptions as critical and rethrow
 * them, so callers see the original failure.
 */
using Torderel.Framework;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.PlugInModel;
using Torderel.Framework.Security;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.ServiceModel;
using Torderel.Security.Iam.Contracts.Extension;
using Torderel.Security.IdentityManagement;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;
using Torderel.Security.IdentityManagement.Messages;
using Torderel.Security.Registration.Contract;
using Torderel.Framework.ObjectBuilder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Torderel.Security.Registration.Implementation
{
    /// <summary>
    /// Service für das Ermitteln von Kanzleimitarbeitern aus der IAM
    /// </summary>
    [Service(typeof(IRegistrationDataProvider))]
    public sealed class RegistrationDataPoviderService : IRegistrationDataProvider
    {
        /// <summary>
        /// Zugriff auf die IAM für das Ermitteln von Kanzleien und Mitarbeitern
        /// </summary>
        private readonly IIdentityManager identityManager;

        /// <summary>
        /// Service for write messages
        /// </summary>
        private readonly ITracer tracer;

        /// <summary>
        /// Erzeugt eine Instanz der Registration
        /// </summary>
        /// <param name="identityManager">Provides Torderel.Security.IdentityManagement interfaces.</param>
        /// <param name="tracer">Service for write messages</param>
        [InjectionConstructor]
        public RegistrationDataPoviderService([ServiceDependency]IIdentityManager identityManager, [ServiceDependency]ITracer tracer)
        {
            this.identityManager = identityManager;
            this.tracer = tracer;
        }
        /// <summary>
        /// Liefert die Daten zum TORDEREL-LOGIN-bekannten aktuell angemeldeten Nutzer in der IAM
        /// </summary>
        /// <returns>Informationen Mitarbeiter</returns>
        public OfficeEmployee GetCurrentLawOfficeEmployee()
        {
            // Returned unchanged when the thread has no TorderelPrincipal or the identity has no
            // positive Wma id, so callers get OfficeEmployee.None in those cases.
            OfficeEmployee currentOfficeEmployee = OfficeEmployee.None;
            try
            {
                // A principal of any other type, or none at all, makes the cast yield null and
                // skips the lookup.
                TorderelPrincipal torderelPrincipal = Thread.CurrentPrincipal as TorderelPrincipal;
                if (torderelPrincipal != null)
                {
                    TorderelIdentityRequest request = new TorderelIdentityRequest()
                    {
                        FillMode = FillMode.Full,
                        TorderelIdentityIdentifier = torderelPrincipal.TorderelId,
                    };
                    var identites = identityManager.GetTorderelIdentity(request).TorderelIdentity.BaseIdentities;
                    // Takes the first Wma base identity; if there is none, WmaIdStr is null,
                    // ParseWmaId returns 0 and no employee is built.
                    var WmaIdStr = (from x in identites
                                    where x.ProviderIdentifier.ProviderType == ProviderType.Wma
                                    select x.Identifier).FirstOrDefault();
                    long WmaId = ParseWmaId(WmaIdStr);
                    // Only positive ids count: an identifier of "0", "-5" or non-numeric text is
                    // treated as if there were no Wma identity.
                    if (WmaId > 0)
                    {
                        currentOfficeEmployee = new OfficeEmployee()
                        {
                            Givenname = torderelPrincipal.GivenName,
                            Surname = torderelPrincipal.SurName,
                            WmaId = WmaId
                        };
                    }
                }
            }
            catch (Exception exception)
            {
                tracer.Trace(Level.Critical, "Exception in GetCurrentLawOfficeEmployee()");
                tracer.Trace(Level.Critical, exception);
                throw;
            }

            return currentOfficeEmployee;
        }

        /// <summary>
        /// Liefert die Liste von Kanzleimitarbeitern in der IAM
        /// </summary>
        /// <returns>Informationen Mitarbeiter</returns>
        public IList<OfficeEmployee> GetAllLawOfficeEmployees()
        {
            var officeEmployeeList = new List<OfficeEmployee>();
            try
            {
                GetTorderelIdentitiesRequest request = new GetTorderelIdentitiesRequest()
                {
                    FillMode = FillMode.Full,
                };
                // Single throws unless exactly one Wma provider is listed; that exception is
                // traced and rethrown below.
                var provider = identityManager.GetProviderInfos().IdentityProviderInfos.Single(p => p.ProviderIdentifier.ProviderType == ProviderType.Wma);
                request.ProviderAndIdentityIdentifier.ProviderIdentifier = provider.ProviderIdentifier;
                var identites = identityManager.GetTorderelIdentities(request).TorderelIdentities;
                // A null or empty result gives an empty list, never null.
                if (identites != null && identites.Count > 0)
                {
                    foreach (TorderelIdentity identity in identites)
                    {
                        // Single throws if any returned identity has zero or several Wma base
                        // identities, which aborts the whole listing rather than skipping that
                        // employee.
                        var baseIdentity = identity.BaseIdentities.Single(bi => bi.ProviderIdentifier.ProviderType == ProviderType.Wma);
                        // Unlike GetCurrentLawOfficeEmployee, this adds employees even when their
                        // id parses to 0 or less.
                        officeEmployeeList.Add(new OfficeEmployee() { Givenname = identity.Givenname, Surname = identity.Surname, WmaId = ParseWmaId(baseIdentity.Identifier) });
                    }
                }
            }
            catch (Exception exception)
            {
                tracer.Trace(Level.Critical, "Exception in GetAllLawOfficeEmployees()");
                tracer.Trace(Level.Critical, exception);
                throw;
            }

            return officeEmployeeList;
        }

        /// <summary>
        /// konvertiert die WmaId von string in long um
        /// </summary>
        /// <param name="wmaIdAsString">als string uebergebene WmaId</param>
        /// <returns>WmaId als long</returns>
        private static long ParseWmaId(string wmaIdAsString)
        {
            // 0 marks an identifier that is null, empty, non-numeric or outside the long range;
            // for example "12345" gives 12345 and "12a" gives 0.
            long wmaId = 0;
            long wmaIdLong;
            if (long.TryParse(wmaIdAsString, out wmaIdLong))
            {
                wmaId = wmaIdLong;
            }
            return wmaId;
        }
    }
}
