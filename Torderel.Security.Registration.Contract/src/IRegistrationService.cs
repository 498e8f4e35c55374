/*
 * Registers a law office, looks up an office's tenant from one of its employees, and registers an
 * employee in a tenant. Each call returns a number and also sets a matching result property. That
 * property holds only the status of the most recent call to its method, so an implementation keeps
 * per-instance state. A caller must read the property right after its call, before another call
 * overwrites it. The usual order is to register or look up the office first, then pass the
 * returned tenant ID to RegisterEmployee as officeTenantId.
 */
namespace Torderel.Security.Registration.Contract
{
    public interface IRegistrationService
    {
        /// <summary>
        /// Registers a new law office.
        /// </summary>
        /// <param name="wmaId">The law office WMA ID.</param>
        /// <param name="givenname">The first name of the first employer.</param>
        /// <param name="surname">The last name of the first employer.</param>
        /// <returns><see cref="long"/>The tenant ID.</returns>
        long RegisterLawOffice(long wmaId, string givenname, string surname);

        /// <summary>
        /// Provides the <see cref="LawOfficeResult"/> of the last registration by calling
        /// <see cref="RegisterLawOffice"/>. The result will be filled with the details of the
        /// call to <see cref="RegisterLawOffice"/>.
        /// </summary>
        LawOfficeResult RegisterLawOfficeResult { get; }

        /// <summary>
        /// Provides the law office tenant ID.
        /// </summary>
        /// <param name="employeeWmaId">An employee wma ID. The tenant is associated with the law office of this employee.</param>
        /// <returns><see cref="long"/>TheTenant ID  or a negative value in case of an error.</returns>
        long GetLawOfficeTenantId(long employeeWmaId);

        /// <summary>
        /// Provides the <see cref="LawOfficeTenantIdResult"/> of the last call to <see cref="GetLawOfficeTenantId"/>.
        /// </summary>
        LawOfficeTenantIdResult GetLawOfficeTenantIdResult { get; }

        /// <summary>
        /// Registers a new employee in the given tenant (current law office).
        /// </summary>
        /// <param name="officeTenantId">The law office tenant ID.</param>
        /// <param name="wmaId">An employee wma ID.</param>
        /// <param name="givenname">The given name of the employee.</param>
        /// <param name="surname">The surname of the employee.</param>
        /// <returns><see cref="long"/></returns>
        long RegisterEmployee(long officeTenantId, long wmaId, string givenname, string surname);

        /// <summary>
        /// Provides the <see cref="EmployeeResult"/> of the last registration by calling
        /// <see cref="RegisterEmployee"/>.
        /// </summary>
        EmployeeResult RegisterEmployeeResult { get; }
    }
}
