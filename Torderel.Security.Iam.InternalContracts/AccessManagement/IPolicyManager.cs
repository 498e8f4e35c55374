/*
 * The policy management of the workplace (DAP): whether the rights it holds are in an invalid
 * version, which the rights converter must repair.
 */
namespace Torderel.Security.AccessManagement.Interfaces
{
    public interface IPolicyManager
    {
        bool DapHasInvalidRight { get; }
    }
}
