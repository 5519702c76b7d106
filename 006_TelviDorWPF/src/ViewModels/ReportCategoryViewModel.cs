/*
 * Report screen that lists category totals for a date range one page at a time, with a
 * per-category detail dialog, Excel export and printing. Initialize asks the server for the
 * current page only and stores the items, the item count and the total in base-class state. Excel
 * export and printing both fetch the grouped category report for the whole range. The detail
 * command passes the date filter and the chosen category's id and title to
 * ReportCategoryDetailViewModel through the dialog service.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Excel;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models.Charts;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.PrinterView;
using TelviDor.WPF.Properties;
using Microsoft.Win32;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels;

public class ReportCategoryViewModel : ReportViewModelBase<CategoryReportModel>
{
    private readonly IReportApiService _reportApiService;
    private readonly IDialogNavigationService _dialogNavigationService;

    private TimeSpan _time;

    public DelegateCommand<CategoryReportModel> CategoryDetailViewCommand { get; set; }
    public DelegateCommand PrintReportCommand { get; set; }

    public TimeSpan Time
    {
        get { return _time; }
        set { SetProperty(ref _time, value); }
    }

    public ReportCategoryViewModel(
        IReportApiService reportApiService,
        IDialogNavigationService dialogNavigationService
        )
    {
        _reportApiService = reportApiService;
        _dialogNavigationService = dialogNavigationService;
        CategoryDetailViewCommand = new DelegateCommand<CategoryReportModel>(ExecuteCategoryDetailViewCommand);
        PrintReportCommand = new DelegateCommand(ExecutePrintReportCommand);
    }

    protected async override Task Initialize()
    {
        // Paging is done by the server here, whereas the detail dialog pages its full list
        // locally.
        var result = await _reportApiService.GenerateReportByCategories(DateTimeFilter.FromDate, DateTimeFilter.ToDate, PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage);
        Collection = new ObservableCollection<CategoryReportModel>(result.Items);
        PaginationHelper.ItemsCount = result.ItemsCount;
        Total = result.Total;
    }
    protected async override Task GenerateExcel()
    {
        var grReport = await _reportApiService.GenerateGroupedCategory(DateTimeFilter.FromDate, DateTimeFilter.ToDate);
        ExcelModel model = new()
        {
            FileName = Resources.FoodReport,
            FromDate = DateTimeFilter.FromDate,
            ToDate = DateTimeFilter.ToDate,
        };
        await new CategoryExpenseReportGenerator(model).GenerateExcel(grReport);
    }

    private void ExecuteCategoryDetailViewCommand(CategoryReportModel categoryReportModel)
    {
        // The tuple's shape must match the detail view model's type argument, because its
        // OnDialogOpen receives exactly this value.
        _dialogNavigationService.ShowDialog<ReportCategoryDetailViewModel, (DateTimeFilter DateTimeFilter, int CategoryId, string CategoryTitle)>((DateTimeFilter, categoryReportModel.CategoryId, categoryReportModel.Title));
    }

    /// <summary>
    /// The method is async void, so any failure in loading or printing is caught here and shown
    /// rather than passed back to the command.
    /// </summary>
    private async void ExecutePrintReportCommand()
    {
        try
        {
            var temp = await LoadPrinterData();
            Application.Current.Dispatcher.Invoke(() =>
            {
                PrintHelper.PrintCategoryReport(new CategoryReportPrintModel(DateTimeFilter.FromDate, DateTimeFilter.ToDate, temp));
            });
        }
        catch (Exception err)
        {
            // If there is no inner exception, ?. yields null, which concatenates as an empty
            // string.
            MessageBox.Show(err.Message + "\n" + err.InnerException?.Message);
        }
    }

    /// <summary>
    /// The returned sequence is a deferred Select, so the projection runs again each time the
    /// result is enumerated.
    /// </summary>
    private async Task<IEnumerable<CategoryMin>> LoadPrinterData()
    {
        var grReport = await _reportApiService.GenerateGroupedCategory(DateTimeFilter.FromDate, DateTimeFilter.ToDate);
        var temp = grReport.Select(x =>
        {
            var temp = new CategoryMin()
            {
                Title = x.CategoryTitle,
                Products = x.Products.Select(z => new ProductMin
                {
                    Title = z.ProductTitle,
                    Count = z.Count,
                    Total = z.Total,
                    TotalDecimal = z.Total.FormatDecimal()
                }).ToList()
            };

            // Appends a summary row titled "Итого" with the summed Count and the formatted summed
            // Total. Only TotalDecimal is set on that row, and its Total keeps its default. For
            // example, product totals of 10 and 15 give a formatted 25.
            temp.Products = temp.Products
             .InsertToLast(new ProductMin { Count = temp.Products.Sum(z => z.Count), Title = "Итого", TotalDecimal = temp.Products.Sum(z => z.Total).FormatDecimal() })
             .ToList();

            return temp;

        });
        return temp;
    }
}
