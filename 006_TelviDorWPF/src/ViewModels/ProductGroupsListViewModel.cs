/*
 * Closes the generic list base over ProductGroup items, with CreateUpdateProductGroupViewModel as
 * the second type argument.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Dialog;

namespace TelviDor.WPF.ViewModels
{
    public class ProductGroupsListViewModel : ItemsListViewModelBase<ProductGroup, CreateUpdateProductGroupViewModel>
    {
        /// <summary>
        /// Only forwards the group API service and dialog navigation service to the base.
        /// </summary>
        public ProductGroupsListViewModel(IProductGroupApiService productGroupApiService, IDialogNavigationService dialogNavigationService)
            : base(productGroupApiService, dialogNavigationService)
        {
        }
    }
}
