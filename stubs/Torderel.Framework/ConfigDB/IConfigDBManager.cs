/*
 * Stand-in for the host's ConfigDB manager service, which hands out the configuration database.
 */
namespace Torderel.ConfigDB
{
    public interface IConfigDBManager
    {
        IConfigDB ConfigDB { get; }
    }
}
