/*
 * Closes the dialog with a null result when the base class reports a successful password.
 */
using TelviDor.WPF.Stores;

namespace TelviDor.WPF.ViewModels
{
    public class AccessDialogViewModel : DefaultAccessViewModel
    {
        public AccessDialogViewModel(ModalNavigationStore storeBase) : base(storeBase)
        {
        }

        protected override void OnPasswordSuccess()
        {
            CloseDialogOnSuccess(null);
        }
    }
}
