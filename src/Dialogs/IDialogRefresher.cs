/*
 * Contract for objects that can be asked to refresh a dialog through UpdateDlg.
 */
namespace Dialogs
{
    public interface IDialogRefresher
    {
        void UpdateDlg();
    }
}
