/*
 * List screen for Deliver records whose behaviour all comes from ItemsListViewModelBase, given
 * CreateUpdateDeliverViewModel as its create and edit dialog type.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Dialog;
using TelviDor.API.Interfaces;

namespace TelviDor.WPF.ViewModels
{
    public class DeliversListViewModel : ItemsListViewModelBase<Deliver, CreateUpdateDeliverViewModel>
    {
        public DeliversListViewModel(
            IDeliverApiService deliverApiService,
            IDialogNavigationService dialogNavigationService) : base(deliverApiService, dialogNavigationService)
        {

        }
    }
}
