/*
 * Edits a worker report filter made of two flags and a multi-select list of product categories.
 * The constructor starts loading all categories in the background; InitializeFilter awaits that
 * load and then, on the UI dispatcher, fills the available list and preselects the categories
 * whose ids the model holds. BuildModelBeforeConfirm writes the flags and the selected ids back.
 * Picking SelectedCategory appends it to SelectedCategories, and the remove command takes one out.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TelviDor.API.Interfaces;
using Prism.Commands;

namespace TelviDor.WPF.ViewModels
{
    public class ReportWorkerFilterViewModel : ReportFilterViewModelBase<ReportWorkerFilter>
    {
        public bool IncludeExcludedSP { get; set; }
        public bool TableWithoutService { get; set; }

        public ObservableCollection<ProductCategory> Categories { get; set; }
        private IEnumerable<ProductCategory> _cats;
        private Task _task;
        private readonly ICategoryApiService _categoryApiService;
        private ProductCategory _selectedCategory;
        public ProductCategory SelectedCategory
        {
            get => _selectedCategory;
            set => SetProperty(ref _selectedCategory, value, () =>
            {
                // Null adds nothing, and a category whose Id is already selected is not added a
                // second time.
                if (value != null)
                    if (!SelectedCategories.Any(t => t.Id == value.Id))
                        SelectedCategories.Add(value);

            });
        }
        public System.Windows.Input.ICommand RemoveSelectedCategoryCommand { get; set; }
        public ObservableCollection<ProductCategory> SelectedCategories { get; set; }

        public ReportWorkerFilterViewModel(ModalNavigationStore storeBase, IServiceProvider serviceProvider) : base(storeBase, serviceProvider)
        {
            _categoryApiService = serviceProvider.GetRequiredService<ICategoryApiService>();
            Categories = new ObservableCollection<ProductCategory>();
            SelectedCategories = new ObservableCollection<ProductCategory>();
            // The fetch starts at construction so InitializeFilter can await _task instead of
            // starting its own load; _cats stays unset until the task completes.
            _task = Task.Run(async () => _cats = await _categoryApiService.GetAllCategories());
            RemoveSelectedCategoryCommand = new DelegateCommand<ProductCategory>(t => { SelectedCategories.Remove(t); });
        }

        protected override async void InitializeFilter(ReportWorkerFilter model)
        {
            await _task;
            // A missing id list is replaced with an empty one, so the Contains filter below
            // selects nothing instead of failing on null.
            if (model.CatsId == null)
                model.CatsId = new List<int>();
            // Execution may resume off the UI thread after the await, so changes to the bound
            // collections and the notifications go through the dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                IncludeExcludedSP = model.IncludeExcludedSP;
                TableWithoutService = model.TableWithoutService;
                Categories.AddRange(_cats);
                SelectedCategories.AddRange(_cats.Where(t => model.CatsId.Contains(t.Id)));
                OnPropertyChanged(nameof(IncludeExcludedSP));
                OnPropertyChanged(nameof(TableWithoutService));
            });

            base.InitializeFilter(model);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void BuildModelBeforeConfirm(ReportWorkerFilter reportFilterBase)
        {
            reportFilterBase.IncludeExcludedSP = IncludeExcludedSP;
            reportFilterBase.TableWithoutService = TableWithoutService;
            reportFilterBase.CatsId = SelectedCategories.Select(t => t.Id);
        }
    }
}
