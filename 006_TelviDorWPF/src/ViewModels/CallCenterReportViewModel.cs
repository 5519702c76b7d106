/*
 * Lists call-center order history for a date range, a page and an optional worker, along with the
 * order count, total and worker total. From this screen the user can open an order's details,
 * restore an order, or print one report per food point. Initialize fetches a page, fills in
 * food-point titles through MapFoodPoint and then publishes totals and rows. Changing
 * SelectedWorker runs Initialize again.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.PrinterView;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class CallCenterReportViewModel : ReportViewModelBase<Shared.Models.CallCenterReportModel>
    {
        private readonly IReportApiService _reportApiService;
        private readonly ICallCenterFoodPointApiService _foodPointApiService;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly INotificationService _notificationService;
        private readonly IOrderApiService _orderApiService;
        private readonly IOrderApiV2Service _orderApiV2Service;
        private readonly IPrintService _printService;
        /// <summary>
        /// Food points used to title report items. MapFoodPoint replaces null with an empty list,
        /// and once the field is non-null Initialize also runs the mapping.
        /// </summary>
        private IEnumerable<Shared.Models.FoodPoint> _foodPoints;
        private decimal _workerTotal;
        private int _ordersCount;
        private Worker _selectedWorker;
        private List<Worker> _workers;

        public decimal WorkerTotal
        {
            get { return _workerTotal; }
            set { SetProperty(ref _workerTotal, value); }
        }

        public int OrdersCount
        {
            get { return _ordersCount; }
            set { SetProperty(ref _ordersCount, value); }
        }

        public Worker SelectedWorker
        {
            get { return _selectedWorker; }
            set
            {
                // The callback runs only when the worker actually changes. The task from
                // Initialize is discarded, so the setter returns before the reload finishes.
                SetProperty(ref _selectedWorker, value,
                    () => { Initialize(); });
            }
        }

        public IEnumerable<Worker> Workers => _workers;

        public DelegateCommand PrintReportCommand { get; set; }
        public DelegateCommand<Shared.Models.CallCenterReportModel> OrderDetailCommand { get; set; }
        public DelegateCommand<Shared.Models.CallCenterReportModel> RestoreOrderCommand { get; set; }

        public CallCenterReportViewModel(IReportApiService reportApiService, ICallCenterFoodPointApiService foodPointApiService,
            IDialogNavigationService dialogNavigationService, IWorkerApiService workerApiService, INotificationService notificationService,
            IOrderApiService orderApiService, IOrderApiV2Service orderApiV2Service, IPrintService printService)
        {
            _reportApiService = reportApiService;
            _foodPointApiService = foodPointApiService;
            _dialogNavigationService = dialogNavigationService;
            _notificationService = notificationService;
            _orderApiService = orderApiService;
            _orderApiV2Service = orderApiV2Service;
            _printService = printService;
            OrderDetailCommand = new DelegateCommand<Shared.Models.CallCenterReportModel>(ExecuteOrderDetailCommand);
            PrintReportCommand = new DelegateCommand(
                async () => { await ExecutePrintReportCommand(); });
            RestoreOrderCommand = new DelegateCommand<Shared.Models.CallCenterReportModel>(
                async (Shared.Models.CallCenterReportModel c) => { await ExecuteRestoreOrderCommand(c); });
        }

        private async Task ExecuteRestoreOrderCommand(Shared.Models.CallCenterReportModel callCenterReportModel)
        {
            // The IsSuccess flag of the response decides between a success and an error
            // notification. Both are called with null and 5.
            var result = await _orderApiV2Service.TryRestoreOrder(callCenterReportModel.OrderId);
            if (result.IsSuccess)
            {
                _notificationService.ShowNotificationWhenSuccess(null, 5);
            }
            else
            {
                _notificationService.ShowNotificationWhenError(null, 5);
            }
        }

        private async Task ExecutePrintReportCommand()
        {
            var response = await _reportApiService.GetReportByFoodPoint(DateTimeFilter.FromDate, DateTimeFilter.ToDate);
            // Titles are filled in through MapFoodPoint, and ToList makes the lookup run once
            // before the loop.
            var foodPoints = MapFoodPoint<Shared.Models.FoodPointGrouped>(response).ToList();
            foreach (var foodPoint in foodPoints)
            {
                foreach (var category in foodPoint.Categories)
                {
                    // The totals row sums the category's Count and Total; for example, products of
                    // 2 and 3 give a count of 5. The sums are taken before the row is added, so
                    // the row does not count itself. The lambda sets TotalString from Total.
                    category.Products = category.Products.InsertToLast(new Shared.Models.ProductGroupedInCategory
                    {
                        Count = category.Products.Sum(z => z.Count),
                        ProductTitle = "Итого",
                        TotalString = category.Products.Sum(z => z.Total).FormatDecimal()
                    },
                    x =>
                    {
                        x.TotalString = x.Total.FormatDecimal();
                    }).ToList();
                }

                // Prints one report per food point, each using the same date range.
                _printService.PrintFoodPointReport(new FoodPointReportPrintModel(DateTimeFilter.FromDate, DateTimeFilter.ToDate, foodPoint));
            }
        }

        private void ExecuteOrderDetailCommand(Shared.Models.CallCenterReportModel obj)
        {
            // The clicked row is passed as the modal parameter, and its type matches the detail
            // view model's IModal parameter.
            _dialogNavigationService.ShowDialog<CallCenterOrderDetailViewModel, Shared.Models.CallCenterReportModel>(obj);
        }

        protected override async Task Initialize()
        {
            // A worker id of 0 is sent when no worker is selected.
            var workerId = SelectedWorker == null ? 0 : SelectedWorker.Id;
            var response = await _reportApiService.GenerateCallCenterHistoryReport(DateTimeFilter.FromDate, DateTimeFilter.ToDate,
                PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, workerId, false);
            // The server's item count drives the paging controls.
            PaginationHelper.ItemsCount = response.ItemsCount;
            if (_foodPoints != null)
            {
                // This is skipped while _foodPoints is null, so items keep the titles they came
                // with.
                response.Items = MapFoodPoint<Shared.Models.CallCenterReportModel>(response.Items).ToList();
            }

            Total = response.Total;
            WorkerTotal = response.WorkerTotalSalary;
            OrdersCount = response.OrdersCount;
            Collection = new ObservableCollection<Shared.Models.CallCenterReportModel>(response.Items);
        }

        public IEnumerable<T> MapFoodPoint<T>(IEnumerable<Shared.Models.IFoodPointItem> models) where T : class, Shared.Models.IFoodPointItem
        {
            // Null is replaced by an empty list, so lookups find nothing instead of failing.
            _foodPoints = _foodPoints == null ? new List<Shared.Models.FoodPoint>() : _foodPoints;
            foreach (var item in models)
            {
                var foodPoint = _foodPoints.FirstOrDefault(x => x.Id == item.FoodPointId);
                if (foodPoint != null)
                {
                    // An item whose food point id is not found keeps its existing title.
                    item.FoodPoint = foodPoint.Title;
                }
                // The method yields lazily, so titles are set only when the result is enumerated,
                // which both callers force with ToList. The cast uses as, so an item that is not a
                // T comes out as null.
                yield return item as T;
            }
        }
    }
}
