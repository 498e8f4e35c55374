/*
 * The rights logic of new Nuko users: the standard logic, the allow logic ("Freigabeprinzip"), the
 * legacy logic, or both the standard and the allow logic.
 */
namespace Torderel.Security.IdentityManagement.DataContracts.Enumerations
{
    public enum NukoRightsLogic
    {
        Standard,
        AllowLogic,
        Legacy,
        StandardAndAllowLogic
    }
}
