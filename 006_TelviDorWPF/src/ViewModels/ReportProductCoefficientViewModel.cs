/*
 * Builds the product coefficient report for a date range and an optional worker, and opens a
 * detail dialog for a chosen row. Workers load once in the background, with an "All" entry placed
 * first and selected by default. Initialize sends the selected worker's id, or 0 when none is
 * selected. It replaces Collection on the UI thread with the whole result, without paging.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.Models;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services;
using TelviDor.WPF.ViewModels.Common;
using Prism.Commands;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TelviDor.WPF.Properties;

namespace TelviDor.WPF.ViewModels
{
    public class ReportProductCoefficientViewModel : ReportViewModelBase<ProductCoefficientReportModel>
    {
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IReportApiService _reportApiService;
        private readonly IWorkerApiService _workerApiService;
        private Worker _selectedWorker;

        public ObservableCollection<Worker> Workers { get; set; }
        public Worker SelectedWorker 
        {
            get => _selectedWorker;
            set => SetProperty(ref _selectedWorker, value);
        }
        public DelegateCommand<ProductCoefficientReportModel> DetailCommand { get; set; }
        public ReportProductCoefficientViewModel(IDialogNavigationService dialogNavigationService, IReportApiService reportApiService, IWorkerApiService workerApiService)
        {
            _dialogNavigationService = dialogNavigationService;
            _reportApiService = reportApiService;
            _workerApiService = workerApiService;
            DetailCommand = new DelegateCommand<ProductCoefficientReportModel>(ExecuteDetailCommand);
            // Not awaited: the worker list and the default selection appear some time after
            // construction.
            Task.Run(LoadWorkers);
        }

        private void ExecuteDetailCommand(ProductCoefficientReportModel productCoefficientReportModel)
        {
            _dialogNavigationService.ShowDialog<ReportProductCoefficientDetailViewModel, ProductCoefficientReportModel>(productCoefficientReportModel);
        }

        private async Task LoadWorkers()
        {
            var workers = await _workerApiService.GetAllWorkers();
            // The "All" entry sets only Name; its Id is not assigned here.
            Workers = new ObservableCollection<Worker> { new Worker { Name = Resources.All } };

            Workers.AddRange(workers);
            SelectedWorker = Workers.FirstOrDefault();
            // Workers is replaced rather than filled in place, so the change must be raised for
            // the bound list to pick up the new instance.
            OnPropertyChanged(nameof(Workers));
        }

        protected override async Task Initialize()
        {
            var workerId = SelectedWorker is null ? 0 : SelectedWorker.Id;
            var dto = await _reportApiService.GetProductCoefficientReport(DateTimeFilter.FromDate, DateTimeFilter.ToDate, workerId);

            // A null result leaves the previous rows in place.
            if (dto is null)
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Collection = new ObservableCollection<ProductCoefficientReportModel>(dto);
            });
            
        }
    }
}
