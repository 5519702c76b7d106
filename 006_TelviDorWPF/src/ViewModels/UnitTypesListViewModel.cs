/*
 * Ties the generic list base to unit types, their API service and the create/update dialog view
 * model. It adds no behaviour of its own.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Dialog;

namespace TelviDor.WPF.ViewModels;

public class UnitTypesListViewModel: ItemsListViewModelBase<UnitType, CreateUpdateUnitTypeViewModel>
{
    public UnitTypesListViewModel(IUnitTypeApiService unitTypeApiService, IDialogNavigationService dialogNavigationService) : base(unitTypeApiService, dialogNavigationService)
    {
    }
}
