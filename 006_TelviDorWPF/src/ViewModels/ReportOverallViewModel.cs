/*
 * Generates an overall report for a date range and can print it. Both commands share the IsLoading
 * flag: each returns at once while a load is in progress, otherwise it sets the flag and runs the
 * work on the thread pool. Initialize fetches the report, publishes it on the UI thread, and
 * clears IsLoading in a finally block, so the flag resets even when the request throws.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Services;
using Prism.Commands;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class ReportOverallViewModel : ViewModelBase
    {
        private readonly IReportApiService _reportApiService;
        private readonly IPrintService _printService;
        private bool _isLoading;

        public DateTimeFilter DateTimeFilter { get; set; }
        public DelegateCommand GenerateCommand { get; set; }
        public DelegateCommand PrintCommand { get; set; }
        public bool IsLoading 
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }
        public ReportOverall ReportOverall { get; set; }
        public ReportOverallViewModel(IReportApiService reportApiService, IPrintService printService)
        {
            _reportApiService = reportApiService;
            _printService = printService;
            DateTimeFilter = new DateTimeFilter();
            GenerateCommand = new DelegateCommand(ExecuteGenerateCommand);
            PrintCommand = new DelegateCommand(ExecutePrintCommand);
        }

        private void ExecutePrintCommand()
        {
            if (IsLoading)
            {
                return;
            }
            IsLoading = true;

            // Print reloads the report for the current filter before printing, rather than reusing
            // the one on screen.
            Task.Run(Print);
        }

        private async Task Print()
        {
            await Initialize();

            if (ReportOverall != null)
            {
                // IsLoading is already false at this point because Initialize cleared it, so
                // another command can start while printing runs.
                _printService.PrintOverallReport(ReportOverall);
            }
        }

        private void ExecuteGenerateCommand()
        {
            if (IsLoading)
            {
                return;
            }
            IsLoading = true;

            Task.Run(Initialize);
        }

        public async Task Initialize()
        {
            try
            {
                var report = await _reportApiService.GetOverallReport(DateTimeFilter.FromDate, DateTimeFilter.ToDate);
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    ReportOverall = report;
                    // ReportOverall is a plain auto-property, so the change is raised by hand for
                    // the binding.
                    OnPropertyChanged(nameof(ReportOverall));
                });
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
