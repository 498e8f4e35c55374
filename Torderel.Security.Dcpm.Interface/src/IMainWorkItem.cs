/*
 * Declares the main workflow's two actions: printing its grid and editing an entry.
 */
namespace Torderel.Security.Dcpm.Interface
{
    public interface IMainWorkItem
    {
        void PrintGrid();

        void EditEntry();
    }
}
