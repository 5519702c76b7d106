/*
 * Edits a category report filter in a dialog. The constructor starts loading all categories in the
 * background. InitializeFilter copies the saved flags, waits for that load, then fills the
 * available and selected lists from the saved ids. Picking a category through SelectedCategory
 * appends it to the selection, the remove command takes it out, and BuildModelBeforeConfirm writes
 * the flags and ids back into the model.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Enums;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class ReportCategoryFilterViewModel : ReportFilterViewModelBase<ReportCategoryFilter>
    {
        private IEnumerable<ProductCategory>? _cats;
        private Task _task;
        public bool IgnoreDate { get; set; }
        public bool IncludeNotClosedOrders { get; set; }

        private readonly ICategoryApiService _categories;
        public ObservableCollection<ProductCategory> Categories { get; set; }
        ProductCategory _selectedCategory = null!;
        public ProductCategory SelectedCategory
        {
            get => _selectedCategory;
            // The callback adds the picked category only when no selected item has the same Id, so
            // choosing it twice keeps one entry.
            set => SetProperty(ref _selectedCategory, value, () =>
            {
                if (value is not null)
                {
                    if (!SelectedCategories.Any(t => t.Id == value.Id))
                    {
                        SelectedCategories.Add(value);
                    }
                }
            });
        }

        public ICommand RemoveSelectedCategoryCommand { get; set; }
        public ObservableCollection<ProductCategory> SelectedCategories { get; set; }

        public ReportCategoryFilterViewModel(ModalNavigationStore modalNavigationStore, IServiceProvider serviceProvider) : base(modalNavigationStore, serviceProvider)
        {
            _categories = serviceProvider.GetRequiredService<ICategoryApiService>();

            Categories = new ObservableCollection<ProductCategory>();
            SelectedCategories = new ObservableCollection<ProductCategory>();

            // Loaded once per view model; InitializeFilter awaits this task before it reads _cats.
            _task = Task.Run(async () =>
            {
                _cats = await _categories.GetAllCategories(false);
            });

            RemoveSelectedCategoryCommand = new DelegateCommand<ProductCategory>((t) =>
            {
                SelectedCategories.Remove(t);
            });
        }

        protected override void BuildModelBeforeConfirm(ReportCategoryFilter reportFilterBase)
        {
            reportFilterBase.IgnoreDate = IgnoreDate;
            reportFilterBase.IncludeNotClosedOrders = IncludeNotClosedOrders;
            // Select is deferred, so the ids are read from SelectedCategories when the query is
            // enumerated, not at this point.
            reportFilterBase.CatsId = SelectedCategories.Select(t => t.Id);
            base.BuildModelBeforeConfirm(reportFilterBase);
        }

        protected override async void InitializeFilter(ReportCategoryFilter model)
        {
            IgnoreDate = model.IgnoreDate;
            IncludeNotClosedOrders = model.IncludeNotClosedOrders;
            await _task;
            // A missing id list becomes empty, so the Contains check below selects nothing instead
            // of failing.
            model.CatsId ??= [];
            // The collections are changed on the dispatcher because code after the await may run
            // off the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Categories.AddRange(_cats);
                SelectedCategories.AddRange(_cats.Where(t => model.CatsId.Contains(t.Id)));
            });
            // These are plain auto-properties, so the change is announced by hand.
            OnPropertyChanged(nameof(IgnoreDate));
            OnPropertyChanged(nameof(IncludeNotClosedOrders));
            base.InitializeFilter(model);
        }
    }
}
