/*
 * Declares the single action of a password-dialog workflow: closing its dialog.
 */
namespace Torderel.Security.Dcpm.Interface
{
    public interface IPasswordDialogWorkItem
    {
        void CloseDialog();
    }
}
