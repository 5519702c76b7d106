/*
 * Fills a paged ingredient-income report for the date range held by the base class. Initialize
 * requests the page given by PaginationHelper and ignores a null response. Otherwise it replaces
 * Collection and the total count through the dispatcher, so the bound list changes on the UI
 * thread.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Services;
using TelviDor.WPF.ViewModels.Common;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class ReportIngredientsIncomesListViewModel : ReportViewModelBase<IngredientIncomeDto>
    {
        private readonly IReportApiService _reportApiService;
        public ReportIngredientsIncomesListViewModel(IReportApiService reportApiService)
        {
            _reportApiService = reportApiService;
        }
        protected override async Task Initialize()
        {
            var dto = await _reportApiService.GetIngredientIncomeReport(DateTimeFilter.FromDate, DateTimeFilter.ToDate, PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage);

            if (dto == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                Collection = new ObservableCollection<IngredientIncomeDto>(dto.Items);

                PaginationHelper.ItemsCount = dto.ItemsCount;
            });
        }
    }
}
