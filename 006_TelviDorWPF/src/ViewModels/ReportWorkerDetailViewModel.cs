/*
 * Modal dialog listing one worker's report lines for a date range. OnDialogOpen receives the
 * worker id, display name and filter, then loads the rows in the background through Initialize,
 * which wraps them for numbered display and sums GaveTotal into Total. Cancel disposes the view
 * model and closes the modal.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using Prism.Commands;

namespace TelviDor.WPF.ViewModels
{
    public class ReportWorkerDetailViewModel : ReportViewModelBase<NumerationModel<WorkerReportDetailModel>>, IModal<(int, string, DateTimeFilter)>, IModal
    {
        private readonly IReportApiService _reportApiService;
        private string _workerFIO;

        public event Action<ModelDialogParameter<(int, string, DateTimeFilter)>> DialogClosed;

        public string WorkerFIO
        {
            get => _workerFIO;
            set => SetProperty(ref _workerFIO, value);
        }

        public int WorkerId { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        public double Width { get; set; } = 600;

        public double Height { get; set; } = 600;

        public ReportWorkerDetailViewModel(ModalNavigationStore modalNavigationStore, IReportApiService reportApiService, HeigthWidthStore heigthWidthStore)
        {
            _reportApiService = reportApiService;
            // Width is the actual width minus half of OneSeventhOfHalfWidth, so 1400 and 100 give
            // 1350; height uses the layout content height.
            Width = heigthWidthStore.ActualWidth - heigthWidthStore.OneSeventhOfHalfWidth / 2;
            Height = heigthWidthStore.LayoutContentHeigth;
            CancelCommand = new DelegateCommand(() =>
            {
                // Dispose runs before the modal store closes the dialog.
                Dispose();
                modalNavigationStore.Close();
            });
        }

        public void OnDialogOpen((int, string, DateTimeFilter) model)
        {
            WorkerId = model.Item1;
            WorkerFIO = model.Item2;
            DateTimeFilter = model.Item3;
            // Loading runs on the thread pool, so opening the dialog does not wait for the
            // request.
            Task.Run(Initialize);
        }

        protected override async Task Initialize()
        {
            var details = await _reportApiService.GenerateWorkerDetailReport(DateTimeFilter.FromDate, DateTimeFilter.ToDate, WorkerId);
            // Each detail row is wrapped in a NumerationModel, with 0 passed as Build's second
            // argument.
            var numbered = NumerationModel<WorkerReportDetailModel>.Build(details, 0);
            Collection = new ObservableCollection<NumerationModel<WorkerReportDetailModel>>(numbered);
            // Total sums GaveTotal over every returned row, and an empty result gives 0.
            Total = details.Sum(x => x.GaveTotal);
        }
    }
}
