/*
 * Closes the generic list base over ProductPriceSchedule items, with
 * CreateUpdateProductPriceScheduleViewModel as the second type argument.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Dialog;

namespace TelviDor.WPF.ViewModels
{
    public class ProductPriceSchedulesListViewModel : ItemsListViewModelBase<ProductPriceSchedule, CreateUpdateProductPriceScheduleViewModel>
    {
        /// <summary>
        /// Only forwards the schedule API service and dialog navigation service to the base.
        /// </summary>
        public ProductPriceSchedulesListViewModel(IProductPriceScheduleApiService itemApiService, IDialogNavigationService dialogNavigationService)
            : base(itemApiService, dialogNavigationService)
        {
        }
    }
}
