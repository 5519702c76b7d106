/*
 * Paged worker report whose rows open per-worker detail dialogs. Initialize queries
 * GenerateWorkerReport with the inherited date range, page and search text. GenerateExcel repeats
 * that query with the final flag set to true and writes the rows through WorkerReportGenerator.
 * Both dialog commands pass the current DateTimeFilter, so each detail view covers the same range
 * as the report.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Excel;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Properties;
using Prism.Commands;

namespace TelviDor.WPF.ViewModels
{
    public class ReportWorkersViewModel : ReportViewModelBase<WorkerReportModel>
    {
        private readonly IReportApiService _reportApiService;
        private readonly IDialogNavigationService _dialogNavigationService;

        public DelegateCommand<WorkerReportModel> OrderPerWorkerDetailCommand { get; set; }

        public DelegateCommand<WorkerReportModel> OrderPerWorkerDetailGroupedCommand { get; set; }

        public ReportWorkersViewModel(IReportApiService reportApiService, IDialogNavigationService dialogNavigationService)
        {
            _reportApiService = reportApiService;
            _dialogNavigationService = dialogNavigationService;
            OrderPerWorkerDetailCommand = new DelegateCommand<WorkerReportModel>(ExecuteOrderPerWorkerDetailCommand);
            OrderPerWorkerDetailGroupedCommand = new DelegateCommand<WorkerReportModel>(ExecuteOrderPerWorkerDetailGroupedCommand);
        }

        /// <summary>
        /// Passes id, FIO and filter as the tuple that ReportWorkerDetailViewModel.OnDialogOpen
        /// unpacks. WorkerId is nullable, and .Value throws InvalidOperationException when a row
        /// has no id.
        /// </summary>
        private void ExecuteOrderPerWorkerDetailCommand(WorkerReportModel obj)
        {
            _dialogNavigationService.ShowDialog<ReportWorkerDetailViewModel, (int, string, DateTimeFilter)>((obj.WorkerId.Value, obj.FIO, DateTimeFilter));
        }

        /// <summary>
        /// The grouped dialog receives only the worker id and date filter, without the name, and
        /// has the same non-null WorkerId requirement.
        /// </summary>
        private void ExecuteOrderPerWorkerDetailGroupedCommand(WorkerReportModel obj)
        {
            _dialogNavigationService.ShowDialog<ReportWorkerDetailGroupedViewModel, (int, DateTimeFilter)>((obj.WorkerId.Value, DateTimeFilter));
        }

        /// <summary>
        /// Collection holds only the current page's rows, while ItemsCount from the response is
        /// stored on PaginationHelper.
        /// </summary>
        protected override async Task Initialize()
        {
            var report = await _reportApiService.GenerateWorkerReport(DateTimeFilter.FromDate, DateTimeFilter.ToDate, PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, SearchingString, false);
            Collection = new ObservableCollection<WorkerReportModel>(report.Items);
            PaginationHelper.ItemsCount = report.ItemsCount;
        }

        protected override async Task GenerateExcel()
        {
            // Uses the current page, items per page and search text exactly as Initialize does;
            // only the last argument differs.
            var report = await _reportApiService.GenerateWorkerReport(DateTimeFilter.FromDate, DateTimeFilter.ToDate, PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, SearchingString, true);
            await new WorkerReportGenerator(new ExcelModel
            {
                FromDate = DateTimeFilter.FromDate,
                ToDate = DateTimeFilter.ToDate,
                FileName = Resources.WorkerReport
            }).GenerateExcel(report.Items);
        }
    }
}
