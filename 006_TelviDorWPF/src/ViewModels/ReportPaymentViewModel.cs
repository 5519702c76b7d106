/*
 * Drives a paged payment report screen. The order type, hall, table and worker filters, plus the
 * inherited date range and page, become one GenerateReportPayment call. Its totals fill the
 * summary properties and its rows fill the inherited Collection. Changing any filter resets to
 * page one and reloads, while the lookup lists behind those filters load once in the background
 * from the constructor. Row commands open detail and worker-change dialogs, print or restore an
 * order and request a duplicate Regos cheque, and two Excel exports hand either the report query
 * or a separate ProfitJet query to a generator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.Shared.Models;
using TelviDor.Shared.Services;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Excel;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using Prism.Commands;

namespace TelviDor.WPF.ViewModels
{
    /// <summary>
    /// PaginationHelper, DateTimeFilter, Collection, Total, TotalIfDiscountDoesntExist and
    /// _generatingExcel are used here but come from ReportViewModelBase.
    /// </summary>
    public class ReportPaymentViewModel : ReportViewModelBase<ReportPaymentModel>
    {
        private readonly IReportApiService _reportApiService;
        private readonly IPrintService _printService;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly INotificationService _notificationService;
        private readonly IWorkerApiService _workerApiService;
        private readonly IOrderApiV2Service _orderApiV2Service;
        private readonly IOrderApiService _orderApiService;
        private readonly IHallApiService _hallApiService;
        /// <summary>
        /// Summary figures are overwritten from each report response in Initialize, and each one is
        /// exposed through a bindable property below.
        /// </summary>
        private decimal _totalCash;
        private decimal _totalCard;
        private decimal _totalChange;
        private decimal _workerTotalSalary;
        private int _ordersCount;
        private decimal _personalWorkerOrderTotal;
        private decimal _cashback;
        private decimal _debtTotal;
        private decimal _payedDebtTotal;
        private decimal _totalRegos;
        private int _regosOrdersCount;
        private decimal _vatTotal;
        /// <summary>
        /// Holds the display strings for the order type picker; OrderTypeInt maps the chosen string
        /// back to a numeric code for the API.
        /// </summary>
        private List<string> _orderTypes;
        private string _selectedOrderType;
        /// <summary>
        /// Filter lookup collections are assigned only inside the constructor's background task, so
        /// their properties return null until that task runs.
        /// </summary>
        private ObservableCollection<Hall> _halls;
        private ObservableCollection<Worker> _workers;
        private ObservableCollection<TableModel> _tables;
        private TableModel _selectedTable;
        private Hall _selectedHall;
        private Worker _selectedWorker;

        public decimal TotalCash
        {
            get => _totalCash;
            set => SetProperty(ref _totalCash, value);
        }

        public decimal TotalCard
        {
            get => _totalCard;
            set => SetProperty(ref _totalCard, value);
        }

        public decimal TotalChange
        {
            get => _totalChange;
            set => SetProperty(ref _totalChange, value);
        }

        public decimal WorkerTotalSalary
        {
            get => _workerTotalSalary;
            set => SetProperty(ref _workerTotalSalary, value);
        }

        public int OrdersCount
        {
            get => _ordersCount;
            set => SetProperty(ref _ordersCount, value);
        }

        public decimal PersonalWorkerOrderTotal
        {
            get => _personalWorkerOrderTotal;
            // The setter also raises ShowPersonalWorkerOrderTotal so the view re-evaluates
            // visibility, and Prism's SetProperty calls that callback only when the value actually
            // changes.
            set => SetProperty(ref _personalWorkerOrderTotal, value, () => OnPropertyChanged(nameof(ShowPersonalWorkerOrderTotal)));
        }

        public decimal Cashback
        {
            get => _cashback;
            set => SetProperty(ref _cashback, value, () => OnPropertyChanged(nameof(ShowwCashbackTotal)));
        }

        /// <summary>
        /// Each visibility flag is true only for a positive amount, so a zero or negative total
        /// hides its section.
        /// </summary>
        public bool ShowwCashbackTotal => Cashback > 0;

        public bool ShowPersonalWorkerOrderTotal => PersonalWorkerOrderTotal > 0;

        public decimal DebtTotal
        {
            get => _debtTotal;
            set => SetProperty(ref _debtTotal, value, () => OnPropertyChanged(nameof(ShowDebtTotals)));
        }

        public decimal PayedDebtTotal
        {
            get => _payedDebtTotal;
            set => SetProperty(ref _payedDebtTotal, value, () => OnPropertyChanged(nameof(ShowDebtTotals)));
        }

        public decimal TotalRegos
        {
            get => _totalRegos;
            set => SetProperty(ref _totalRegos, value, () => OnPropertyChanged(nameof(ShowRegosTotal)));
        }

        public int RegosOrdersCount
        {
            get => _regosOrdersCount;
            set => SetProperty(ref _regosOrdersCount, value);
        }

        public decimal VATTotal
        {
            get => _vatTotal;
            set => SetProperty(ref _vatTotal, value, () => OnPropertyChanged(nameof(ShowVatTotal)));
        }

        /// <summary>
        /// The debt section shows when either debt figure is positive, which is why both the
        /// DebtTotal and PayedDebtTotal setters raise this flag.
        /// </summary>
        public bool ShowDebtTotals => PayedDebtTotal > 0 || DebtTotal > 0;

        public bool ShowRegosTotal => TotalRegos > 0;

        public bool ShowVatTotal => VATTotal > 0;

        public IEnumerable<string> OrderTypes => _orderTypes;

        public string SelectedOrderType
        {
            get => _selectedOrderType;
            // Changing the order type resets to page one and reloads through
            // SelectedOrderTypeChanged.
            set => SetProperty(ref _selectedOrderType, value, SelectedOrderTypeChanged);
        }

        public IEnumerable<Hall> Halls => _halls;

        public IEnumerable<Worker> Workers => _workers;

        public IEnumerable<TableModel> Tables => _tables;

        public TableModel SelectedTable
        {
            get => _selectedTable;
            set => SetProperty(ref _selectedTable, value, SelectedTableChanged);
        }

        public Hall SelectedHall
        {
            get => _selectedHall;
            // A hall change goes through SelectedTableChanged, which likewise resets paging and
            // reloads with the new hall id.
            set => SetProperty(ref _selectedHall, value, SelectedTableChanged);
        }

        public Worker SelectedWorker
        {
            get => _selectedWorker;
            set => SetProperty(ref _selectedWorker, value, SelectedWorkerChanged);
        }

        /// <summary>
        /// Translates the selected display string into the order type code sent to the report API,
        /// where null, All and any unmatched string give -1. For example, Resources.Take_Away
        /// yields 1 and Resources.CallCenter yields 8, although CallCenter is offered only on food
        /// points.
        /// </summary>
        public int OrderTypeInt
        {
            get
            {
                if (SelectedOrderType == null)
                    return -1;
                if (SelectedOrderType == Resources.All)
                    return -1;
                if (SelectedOrderType == Resources.Tables)
                    return 0;
                if (SelectedOrderType == Resources.Take_Away)
                    return 1;
                if (SelectedOrderType == Resources.Deliver)
                    return 2;
                if (SelectedOrderType == Resources.CallCenter)
                    return 8;
                if (SelectedOrderType == Resources.Hall)
                    return 4;
                return -1;
            }
        }

        public DelegateCommand GenerateProfitJetExcelCommand { get; set; }

        public DelegateCommand<ReportPaymentModel> PaymentDetailCommand { get; set; }

        public DelegateCommand<ReportPaymentModel> PrintOrderCommand { get; set; }

        public DelegateCommand<ReportPaymentModel> RestoreOrderCommand { get; set; }

        public DelegateCommand<ReportPaymentModel> PrintRegosVCRCommand { get; set; }

        public DelegateCommand<ReportPaymentModel> ManageOrderWorkerCommand { get; set; }

        /// <summary>
        /// regEditValueProvider and tableApiService are used only during construction, so they are
        /// not kept in fields.
        /// </summary>
        public ReportPaymentViewModel(IReportApiService reportApiService, IPrintService printService, IDialogNavigationService dialogNavigationService, INotificationService notificationService, IWorkerApiService workerApiService, IRegEditValueProvider regEditValueProvider, ITableApiService tableApiService, IHallApiService hallApiService, IOrderApiV2Service orderApiV2Service, IOrderApiService orderApiService)
        {
            _reportApiService = reportApiService;
            _printService = printService;
            _dialogNavigationService = dialogNavigationService;
            _notificationService = notificationService;
            _workerApiService = workerApiService;
            _hallApiService = hallApiService;
            _orderApiV2Service = orderApiV2Service;
            _orderApiService = orderApiService;

            PaymentDetailCommand = new DelegateCommand<ReportPaymentModel>(ExecutePaymentDetailCommand);
            PrintOrderCommand = new DelegateCommand<ReportPaymentModel>(ExecutePrintOrderCommand);
            RestoreOrderCommand = new DelegateCommand<ReportPaymentModel>(async r => await ExecuteRestoreOrderCommand(r));
            PrintRegosVCRCommand = new DelegateCommand<ReportPaymentModel>(async r => await ExecutePrintRegosVCRCommand(r));
            ManageOrderWorkerCommand = new DelegateCommand<ReportPaymentModel>(ExecuteManageOrderWorkerCommand);
            GenerateProfitJetExcelCommand = new DelegateCommand(ExecuteGenerateProfitJetExcelCommand);

            // CallCenter is appended last and only for food points, giving the picker order All,
            // Tables, Take_Away, Deliver, Hall, then CallCenter.
            string[] orderTypes = { Resources.All, Resources.Tables, Resources.Take_Away, Resources.Deliver, Resources.Hall };
            if (regEditValueProvider.IsFoodPoint)
            {
                orderTypes = orderTypes.Append(Resources.CallCenter).ToArray();
            }
            _orderTypes = new List<string>(orderTypes);

            // Loads the filter lookups off the UI thread; the constructor returns before this
            // finishes and nothing awaits the task.
            Task.Run(async () =>
            {
                // Each list starts with an All placeholder that has only its display text set.
                _tables = new ObservableCollection<TableModel> { new TableModel { Title = Resources.All } };
                _workers = new ObservableCollection<Worker> { new Worker { Name = Resources.All } };
                _halls = new ObservableCollection<Hall> { new Hall { Title = Resources.All } };

                // Each request asks for page 1 sized by Constants.DefaultAllItems, and the three
                // requests run one after another.
                var tables = await ((IGetApiService<TableModel>)tableApiService).Get(1, Constants.DefaultAllItems, null);
                var workers = await ((IGetApiService<Worker>)workerApiService).Get(1, Constants.DefaultAllItems, null);
                var halls = await hallApiService.GetAllHalls();

                // The bound ObservableCollections are filled on the UI dispatcher. Raising change
                // notifications is needed because the fields were assigned inside this task, after
                // bindings may already have read null.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // Admin and Courier workers are left out of the worker filter list.
                    _workers.AddRange(workers.Items.Where(x => x.WorkerType != WorkerType.Admin && x.WorkerType != WorkerType.Courier));
                    _tables.AddRange(tables.Items);
                    _halls.AddRange(halls);
                    OnPropertyChanged(nameof(Tables));
                    OnPropertyChanged(nameof(Halls));
                    OnPropertyChanged(nameof(Workers));
                });
            });
        }

        /// <summary>
        /// Opens the dialog that changes an order's worker, keyed by order id, and reloads the
        /// report only when the dialog reports success.
        /// </summary>
        private void ExecuteManageOrderWorkerCommand(ReportPaymentModel obj)
        {
            _dialogNavigationService.ShowDialog<ChangeOrderWorkerCreatedOrClosedViewModel, int>(obj.OrderId, callback =>
            {
                if (callback.IsSuccess)
                {
                    Initialize();
                }
            });
        }

        /// <summary>
        /// Asks the server for a duplicate Regos cheque. Only the RegosVCRIdDoesntExist error code
        /// produces a message; any other response shows nothing.
        /// </summary>
        private async Task ExecutePrintRegosVCRCommand(ReportPaymentModel report)
        {
            var response = await _orderApiService.DuplicateRegosCheque(report.OrderId);
            if (response.ErrorCode == Constants.RegosVCRIdDoesntExist)
            {
                _notificationService.ShowNotificationWhenError(Resources.RegosVCRIdDoesntExist, 5);
            }
        }

        /// <summary>
        /// Opens the payment detail dialog for the row's order id.
        /// </summary>
        private void ExecutePaymentDetailCommand(ReportPaymentModel model)
        {
            _dialogNavigationService.ShowDialog<ReportPaymentDetailViewModel, int>(model.OrderId);
        }

        /// <summary>
        /// Each condition prompts separately, so an order that is both cancelled and in debt is
        /// confirmed twice, and answering No to either stops before the server call. Afterwards
        /// only a success or error notification is shown, and the list is not reloaded.
        /// </summary>
        private async Task ExecuteRestoreOrderCommand(ReportPaymentModel reportPaymentModel)
        {
            if (reportPaymentModel.Canceled && MessageBox.Show(Resources.ThisOrderIsCancelledThisParameterWillChange, Resources.Restoring, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }
            if (reportPaymentModel.HasDebt && MessageBox.Show(Resources.ThisOrderHasDebtIfRestoredDebtWillBeDeleted, Resources.Restoring, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }

            var result = await _orderApiV2Service.TryRestoreOrder(reportPaymentModel.OrderId);
            if (result.IsSuccess)
            {
                _notificationService.ShowNotificationWhenSuccess(null, 5);
            }
            else
            {
                _notificationService.ShowNotificationWhenError(null, 5);
            }
        }

        /// <summary>
        /// Filter-change handlers reset to page one before reloading, because the old page number
        /// may lie past the end of the newly filtered result.
        /// </summary>
        private async void SelectedWorkerChanged()
        {
            PaginationHelper.CurrentPage = 1;
            await Initialize();
        }

        private async void SelectedTableChanged()
        {
            PaginationHelper.CurrentPage = 1;
            await Initialize();
        }

        private async void SelectedOrderTypeChanged()
        {
            PaginationHelper.CurrentPage = 1;
            await Initialize();
        }

        /// <summary>
        /// A filter with no selection is sent as id 0.
        /// </summary>
        protected override async Task Initialize()
        {
            int tableId = SelectedTable == null ? 0 : SelectedTable.Id;
            int workerId = SelectedWorker == null ? 0 : SelectedWorker.Id;
            int hallId = SelectedHall == null ? 0 : SelectedHall.Id;

            // The false argument is the only one that differs from GenerateExcel, which passes
            // true with the same filters and page.
            ReportPaymentRoot result = await _reportApiService.GenerateReportPayment(DateTimeFilter.FromDate, DateTimeFilter.ToDate, PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, OrderTypeInt, tableId, workerId, false, hallId);

            // Results are applied on the UI dispatcher because the method may resume off the UI
            // thread after the await. Setters with callbacks also refresh the Show flags here.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Collection = new ObservableCollection<ReportPaymentModel>(result.Items);
                PaginationHelper.ItemsCount = result.ItemsCount;
                Total = result.Total;
                TotalIfDiscountDoesntExist = result.TotalIfDiscountDoesntExist;
                TotalCard = result.TotalCard;
                TotalCash = result.TotalCash;
                OrdersCount = result.OrdersCount;
                WorkerTotalSalary = result.WorkerTotalSalary;
                PersonalWorkerOrderTotal = result.PersonalWorkerOrderTotal;
                PayedDebtTotal = result.PayedDebtTotal;
                DebtTotal = result.DebtTotal;
                Cashback = result.Cashback;
                TotalRegos = result.TotalRegos;
                RegosOrdersCount = result.RegosOrdersCount;
                VATTotal = result.VATTotal;
            });
        }

        /// <summary>
        /// Runs the same query as Initialize with the final flag set to true, then hands the
        /// response to PaymentReportGenerator, titled with the current date range.
        /// </summary>
        protected override async Task GenerateExcel()
        {
            int tableId = SelectedTable == null ? 0 : SelectedTable.Id;
            int workerId = SelectedWorker == null ? 0 : SelectedWorker.Id;
            int hallId = SelectedHall == null ? 0 : SelectedHall.Id;

            ReportPaymentRoot result = await _reportApiService.GenerateReportPayment(DateTimeFilter.FromDate, DateTimeFilter.ToDate, PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, OrderTypeInt, tableId, workerId, true, hallId);

            await new PaymentReportGenerator(new ExcelModel
            {
                FromDate = DateTimeFilter.FromDate,
                ToDate = DateTimeFilter.ToDate,
                FileName = Resources.PaymentReport
            }).GenerateExcel(result);
        }

        /// <summary>
        /// Fire-and-forget ProfitJet export; while one export is running, _generatingExcel makes
        /// any further click return immediately.
        /// </summary>
        private void ExecuteGenerateProfitJetExcelCommand()
        {
            if (_generatingExcel)
                return;

            _generatingExcel = true;
            Task.Run(async () =>
            {
                try
                {
                    // Only the date range applies here; the order type, hall, table, worker and
                    // paging filters do not affect this export.
                    var orders = await _reportApiService.GenerateProfitJetOrder(DateTimeFilter.FromDate, DateTimeFilter.ToDate);
                    await new ProfitJetReport(new ExcelModel
                    {
                        FromDate = DateTimeFilter.FromDate,
                        ToDate = DateTimeFilter.ToDate,
                        FileName = "отчет для программы profit_jet"
                    }).GenerateExcel(orders);
                }
                catch (Exception ex)
                {
                    // A failure in either fetching or writing is shown as the full exception text.
                    MessageBox.Show(ex.ToString());
                }
                finally
                {
                    // The flag is reset in finally so that a failed export does not block later
                    // ones.
                    _generatingExcel = false;
                }
            });
        }

        /// <summary>
        /// Printing runs on the thread pool without being awaited, so the command returns at once.
        /// </summary>
        private void ExecutePrintOrderCommand(ReportPaymentModel obj)
        {
            Task.Run(async () => await _printService.PrintOrder(obj.OrderId));
        }
    }
}
