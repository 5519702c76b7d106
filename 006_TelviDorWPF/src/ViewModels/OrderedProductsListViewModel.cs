/*
 * Specialises OrderedProductsListViewModelBase into a concrete class without adding members, so
 * whatever the ordered-products list does comes from the base class.
 */
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Services;
using TelviDor.WPF.State.Accounts;

namespace TelviDor.WPF.ViewModels
{
    public class OrderedProductsListViewModel : OrderedProductsListViewModelBase
    {
        /// <summary>
        /// Receives nine services and hands each one, unchanged and in the same order, to the base
        /// constructor; any change to the base signature has to be mirrored here.
        /// </summary>
        public OrderedProductsListViewModel(SignalRService signalRService, IAccountStore accountStore, TelviDor.API.Interfaces.IOrderApiService orderApiService, IDialogNavigationService dialogNavigationService, IApplicationSettingService applicationSettingService, TelviDor.API.Interfaces.IPrintApiService printApiService, TelviDor.API.Interfaces.IPersonalOrderApiService personalOrderApiService, IPrintService printService, TelviDor.API.Interfaces.IProductApiService productApiService)
            : base(signalRService, accountStore, orderApiService, dialogNavigationService, applicationSettingService, printApiService, personalOrderApiService, printService, productApiService)
        {
        }
    }
}
