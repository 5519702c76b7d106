/*
 * Gives pre-order dialogs their own ModalNavigationStore type, whose IsOpen
 * PreOrderNotificationStore checks.
 */
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Stores
{
    public class PreOrderModalStore : ModalNavigationStore
    {
        public PreOrderModalStore()
        {
        }
    }
}
