/*
 * Loads a paged report of canceled orders and order items for the selected date range and search
 * text, and exports it to Excel. Initialize queries the report service with the current page, page
 * size and a final false flag. It then sets the totals, the row collection and the pagination
 * count on the UI thread. GenerateExcel repeats the query with the flag set to true and hands only
 * the returned items to the canceled-orders Excel generator. OrderDetailCommand opens a detail
 * dialog for the row's order id.
 */
using TelviDor.API.Interfaces;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Excel;
using TelviDor.WPF.Models;
using TelviDor.WPF.Properties;
using TelviDor.WPF.State.Navigators;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows;
using TelviDor.API;
using TelviDor.Shared.Models;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;

namespace TelviDor.WPF.ViewModels
{
    public class CanceledOrdersAndOrderitemsReportViewModel : ReportViewModelBase<CanceledItemReportModel>
    {
        #region FIELDS

        private readonly IReportApiService _reportApiService;
        private readonly IDialogNavigationService _dialogNavigationService;


        #endregion

        #region PROPS
     
        /// <summary>
        /// Bound count of canceled products, filled from TotalProductsCanceledCount on each
        /// successful load and kept as a double.
        /// </summary>
        public double CanceledItemsCount
        {
            get => _canceledItemsCount;
            set => SetProperty(ref _canceledItemsCount, value);
        }
        private double _canceledItemsCount;
        public DelegateCommand<CanceledItemReportModel> OrderDetailCommand { get; set; }
        #endregion

        #region CTOR
        public CanceledOrdersAndOrderitemsReportViewModel(IReportApiService reportApiService, IDialogNavigationService dialogNavigationService)
        {
            _reportApiService = reportApiService;
            _dialogNavigationService = dialogNavigationService;

            OrderDetailCommand = new DelegateCommand<CanceledItemReportModel>(ExecuteOrderDetailCommand);
        }

        private void ExecuteOrderDetailCommand(CanceledItemReportModel obj)
        {
            // Only the row's OrderId is passed; the dialog view model receives an int, not the
            // report row.
            _dialogNavigationService.ShowDialog<ReportPaymentDetailViewModel, int>(obj.OrderId);
        }


        #endregion

        #region METHODS

        protected override async Task Initialize()
        {
            var paginationObject = await _reportApiService.GetCanceledOrderItemsAndOrders(DateTimeFilter.FromDate, DateTimeFilter.ToDate, PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, SearchingString, false);


            // A null response returns early, so the rows, totals and counts from the previous load
            // stay on screen.
            if (paginationObject == null)
                return;

           

            // All bound values are set inside one dispatcher call, so they are assigned on the UI
            // thread whatever thread the await resumed on.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Total = paginationObject.TotalCanceledTotal;
                CanceledItemsCount = paginationObject.TotalProductsCanceledCount;
                // A new ObservableCollection replaces the old one rather than being filled in
                // place, so bindings see a single Collection change.
                Collection = new ObservableCollection<CanceledItemReportModel>(paginationObject.Items);
                // The total item count comes from the response's ItemsCount, not from the number
                // of rows on this page.
                PaginationHelper.ItemsCount = paginationObject.ItemsCount;
            });
        }

        protected override async Task GenerateExcel()
        {
            // This is the same query as Initialize, including the current page and page size, but
            // with the last argument true.
            var data = await _reportApiService.GetCanceledOrderItemsAndOrders(DateTimeFilter.FromDate, DateTimeFilter.ToDate, PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, SearchingString, true);
            if (data == null)
                return;

            var generator = new CanceledOrdersReportGenerator(new ExcelModel() 
            {
                 FileName = Resources.ReportOnCanceledOrdersAndProducts,
                  FromDate = DateTimeFilter.FromDate,
                  ToDate = DateTimeFilter.ToDate
            });

            // Only Items are exported; the response's totals are not passed to the generator.
            await generator.GenerateExcel(data.Items);

        }
        #endregion
    }
}
