/*
 * Report page that lists services grouped over the base class's date filter, with a total.
 * Initialize fetches the grouped rows from the report API for the filter's range. The detail
 * command swaps this page for the injected per-service report inside the same layout, loads that
 * report for the chosen service and date filter, and hands it a callback that swaps this page
 * back, so both pages share one slot and return to each other.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.ViewModels.Common;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class ReportServiceItemGroupedViewModel : ReportViewModelBase<ReportServiceItemGroupedDto>, IHaveContentViewModel, ISettingNavigationViewModel
    {
        private readonly IReportApiService _reportApiService;
        private readonly IDialogNavigationService _dialogNavigationService;
        /// <summary>
        /// One injected instance serves every detail request, each LoadData call reloading it for a
        /// new service.
        /// </summary>
        private readonly ReportServiceItemViewModel _reportServiceItemViewModel;

        public ICommand DetailCommand { get; set; }

        /// <summary>
        /// Must be set before DetailCommand runs, since ExecuteDetailCommand uses it for both swaps
        /// and this class never assigns it.
        /// </summary>
        public ApplicationSettingLayoutViewModel ViewModel { get; set; }

        public string PageTitle => Properties.Resources.RByService;
        public string PageId => "4DD2D704-9845-45B0-98F1-C40E0D076954";

        public ReportServiceItemGroupedViewModel(IReportApiService reportApiService, 
                                                    IDialogNavigationService dialogNavigationService,
                                                    ReportServiceItemViewModel reportServiceItemViewModel)
        {
            _reportApiService = reportApiService;
            _dialogNavigationService = dialogNavigationService;
            _reportServiceItemViewModel = reportServiceItemViewModel;

            DetailCommand = new DelegateCommand<ReportServiceItemGroupedDto>(ExecuteDetailCommand);
        }

        private void ExecuteDetailCommand(ReportServiceItemGroupedDto reportServiceItemDto)
        {
            // The detail page is put in place before its data is loaded; the callback given to
            // LoadData restores this page when that page asks to go back.
            ViewModel.ReplaceViewModel(this, _reportServiceItemViewModel);
            _reportServiceItemViewModel.LoadData(DateTimeFilter, reportServiceItemDto.ServiceId, reportServiceItemDto.ServiceTitle, () =>
            {
                ViewModel.ReplaceViewModel(_reportServiceItemViewModel, this);
            });
        }

        protected override async Task Initialize()
        {
            var result = await _reportApiService.GetGroupedService(DateTimeFilter.FromDate, DateTimeFilter.ToDate);

            // A null result leaves the previous rows and total shown.
            if (result is null)
            {
                return;
            }

            // A new collection is built from the items, so the bound list is replaced as a whole
            // rather than updated in place.
            Collection = new ObservableCollection<ReportServiceItemGroupedDto>(result.Items);
            Total = result.Total;
        }
    }
}
