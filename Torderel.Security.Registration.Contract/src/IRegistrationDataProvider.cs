/*
 * Reads employee data: the owner of the inserted smart card as the current employee, and every
 * employee of the office. Callers test for OfficeEmployee.None or an empty list, not null, to
 * detect that nothing was found.
 */
using System.Collections.Generic;

namespace Torderel.Security.Registration.Contract
{
    public interface IRegistrationDataProvider
    {
        /// <summary>
        /// Provides the current law office employee. The current employee is the one that owns the currently
        /// inserted SmartCard.
        /// </summary>
        /// <returns>
        /// - the current law office employee data.
        /// - <see cref="OfficeEmployee.None"/> if the current employeee can not be found.
        /// </returns>
        OfficeEmployee GetCurrentLawOfficeEmployee();

        /// <summary>
        /// Provides a list of all law office employees.
        /// </summary>
        /// <returns>A list of all law office employees or an empty list if no employees were found.</returns>
        IList<OfficeEmployee> GetAllLawOfficeEmployees();
    }
}
