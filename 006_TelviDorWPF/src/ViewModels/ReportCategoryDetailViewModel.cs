/*
 * Dialog view model that shows the detail rows of one category over a date range in two forms: a
 * paged list of raw rows and a list grouped by product title. OnDialogOpen fetches the rows on a
 * worker thread, keeps them in _reports and builds grouped totals. It then sets the item count,
 * the first page and the grouped list on the UI thread. The page commands and the items-per-page
 * event all re-slice _reports through Paginate, and SelectedReport switches which view is shown.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels;

public class ReportCategoryDetailViewModel : ItemDialogViewModelBase<(DateTimeFilter DateTimeFilter, int CategoryId, string CategoryTitle)>
{
    private readonly IReportApiService _reportApiService;

    /// <summary>
    /// Full fetched list. It stays null until the fetch in OnDialogOpen finishes, and Paginate
    /// returns early while it is null.
    /// </summary>
    private List<CategoryDetailReport> _reports;
    private ObservableCollection<CategoryDetailReport> _collection;
    private ObservableCollection<CategoryDetailReport> _GroupedCollection;
    private string _SelectedReport;

    public ObservableCollection<CategoryDetailReport> Collection
    {
        get { return _collection; }
        set { SetProperty(ref _collection, value); }
    }

    public ObservableCollection<CategoryDetailReport> GroupedCollection
    {
        get { return _GroupedCollection; }
        set { SetProperty(ref _GroupedCollection, value); }
    }
    public IEnumerable<string> Reports { get; set; }
    public string SelectedReport
    {
        get { return _SelectedReport; }
        set { SetProperty(ref _SelectedReport, value, () => OnSelectedReportViewChanged()); }
    }
    public double Width { get; set; }
    public double Height { get; set; }
    public bool ShowPerItemView { get; set; }
    public IEnumerable<ItemPerPage> ItemPerPages => ItemPerPage.GetItemPerPages();
    public PaginationHelper PaginationHelper { get; set; } = new PaginationHelper();
    public DelegateCommand NextPage { get; set; }
    public DelegateCommand PreviousPage { get; set; }

    public ReportCategoryDetailViewModel(
        ModalNavigationStore storeBase,
        HeigthWidthStore heigthWidthStore,
        IReportApiService reportApiService) : base(storeBase)
    {
        // Dialog width is the store's actual width reduced by half of its OneSeventhOfHalfWidth
        // value.
        Width = heigthWidthStore.ActualWidth - (heigthWidthStore.OneSeventhOfHalfWidth / 2);
        Height = heigthWidthStore.LayoutContentHeigth;
        _reportApiService = reportApiService;

        Reports = new string[] { Resources.All, Resources.Grouped };

        // Assigning through the property runs OnSelectedReportViewChanged when the value changes,
        // so ShowPerItemView is set for the initial choice.
        SelectedReport = Reports.FirstOrDefault();

        // ObservesCanExecute ties each button's enabled state to HasNext or HasPrevious, so the
        // buttons follow the page position.
        NextPage = new DelegateCommand(ExecuteNextPage).ObservesCanExecute(() => PaginationHelper.HasNext);
        PreviousPage = new DelegateCommand(ExecutePreviousPage).ObservesCanExecute(() => PaginationHelper.HasPrevious);
        PaginationHelper.ItemsPerPageChanged += PaginationHelper_ItemsPerPageChanged;
    }

    private void PaginationHelper_ItemsPerPageChanged()
    {
        Paginate();
    }

    private void ExecutePreviousPage()
    {
        PaginationHelper.CurrentPage--;
        Paginate();
    }

    private void ExecuteNextPage()
    {
        PaginationHelper.CurrentPage++;
        Paginate();
    }

    /// <summary>
    /// Pages are 1-based: with CurrentPage 3 and ItemsPerPage 10, rows 20 through 29 are taken.
    /// Collection is replaced with a new instance rather than modified in place.
    /// </summary>
    private void Paginate()
    {
        if (_reports == null)
            return;
        var query = _reports
            .Skip((PaginationHelper.CurrentPage - 1) * PaginationHelper.ItemsPerPage)
            .Take(PaginationHelper.ItemsPerPage);
        Collection = new ObservableCollection<CategoryDetailReport>(query);
    }

    private void OnSelectedReportViewChanged()
    {
        // ShowPerItemView is a plain auto-property, so the change notification has to be raised by
        // hand.
        ShowPerItemView = SelectedReport == Resources.All;
        OnPropertyChanged(nameof(ShowPerItemView));
    }

    public override void OnDialogOpen((DateTimeFilter DateTimeFilter, int CategoryId, string CategoryTitle) model)
    {
        Title = model.CategoryTitle;
        // The fetch and the grouping run on a thread-pool thread, and bound properties are set
        // only inside Dispatcher.Invoke. A fault anywhere in this task is shown in a message box
        // by the OnlyOnFaulted continuation.
        Task.Run(async () =>
        {
            IEnumerable<CategoryDetailReport> reports = await _reportApiService.GenerateCategoryDetailsReport(model.DateTimeFilter.FromDate, model.DateTimeFilter.ToDate, model.CategoryId);
            _reports = reports.ToList();
            // Each grouped row sums Count, takes the Price of the first row in its group, and
            // totals Count times Price. For example, rows of 2 × 5.00 and 3 × 6.00 give Count 5,
            // Price 5.00 and Total 28.00.
            var result = _reports.GroupBy(x => x.ProductTitle);
            var grList = new List<CategoryDetailReport>();
            foreach (var item in result)
            {
                var temp0 = item.FirstOrDefault();
                var count = item.Sum(x => x.Count);
                var total = item.Sum(x => (decimal)x.Count * x.Price);
                var newItem = new CategoryDetailReport()
                {
                    ProductTitle = temp0.ProductTitle,
                    Count = count,
                    Price = temp0.Price,
                    Total = total
                };
                grList.Add(newItem);

            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The item count is assigned before the first page is cut from _reports.
                PaginationHelper.ItemsCount = _reports.Count;
                Paginate();

                GroupedCollection = new ObservableCollection<CategoryDetailReport>(grList.OrderBy(x => x.ProductTitle));

            });
        }).ContinueWith(t => Application.Current.Dispatcher.Invoke(() => MessageBox.Show(t.Exception.GetBaseException().Message)), TaskContinuationOptions.OnlyOnFaulted);
    }

    public override void Dispose()
    {
        // Detaches the handler added in the constructor, so PaginationHelper keeps no reference to
        // this view model.
        PaginationHelper.ItemsPerPageChanged -= PaginationHelper_ItemsPerPageChanged;
    }
}
