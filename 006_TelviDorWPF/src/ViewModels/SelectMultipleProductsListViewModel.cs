/*
 * Runs a dialog for picking several products, filtered by title text and by category. OnDialogOpen
 * loads all categories with their products in the background. Initialize then builds one
 * selectable item per product on the UI thread, pre-ticking the ids passed in. Any change to the
 * search text or the selected category rebuilds Products from the full list. Confirming returns
 * the entities of every ticked item.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class SelectMultipleProductsListViewModel : ItemDialogViewModelBase<IEnumerable<Product>>
    {
        /// <summary>
        /// The full unfiltered set. Products always holds a filtered subset of these same item
        /// instances, so ticks survive a change of filter.
        /// </summary>
        private List<SelectableItem<Product>> _allProducts;
        private readonly ICategoryApiService _categoryApiService;
        private string _searchingString;
        private List<ProductCategory> _categories;
        private ProductCategory _selectedCategory;

        public string SearchingString
        {
            get { return _searchingString; }
            set
            {
                SetProperty(ref _searchingString, value);
                SearchingStringChanged();
            }
        }

        public IEnumerable<ProductCategory> Categories
        {
            get { return _categories; }
        }

        public ObservableCollection<SelectableItem<Product>> Products { get; set; }
        public ProductCategory SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                SetProperty(ref _selectedCategory, value, OnCategoryChanged);
            }
        }

        public double Height { get; set; }
        public double Width { get; set; }

        public SelectMultipleProductsListViewModel(ModalNavigationStore modalNavigationStore, HeigthWidthStore heigthWidthStore, ICategoryApiService categoryApiService) : base(modalNavigationStore)
        {
            _categoryApiService = categoryApiService;
            // The width is the window width less half of OneSeventhOfHalfWidth. For example, 1400
            // and 100 give 1350.
            Width = heigthWidthStore.ActualWidth - heigthWidthStore.OneSeventhOfHalfWidth / 2;
            Height = heigthWidthStore.LayoutContentHeigth;
            Products = new ObservableCollection<SelectableItem<Product>>();
        }

        public override Task ExecuteConfirmCommand()
        {
            var result = _allProducts.Where(x => x.IsSelected).Select(x => x.Entity);
            CloseDialogOnSuccess(result);
            return base.ExecuteConfirmCommand();

        }

        private void OnCategoryChanged()
        {
            SearchingStringChanged();
        }

        private void SearchingStringChanged()
        {
            // The "All" entry created in Initialize has Id 0, so choosing it or nothing skips the
            // category filter.
            int catid = SelectedCategory == null ? 0 : SelectedCategory.Id;
            IEnumerable<SelectableItem<Product>> source;
            if (!string.IsNullOrWhiteSpace(SearchingString))
            {
                // Matching is a case-insensitive substring test on Title. For example, "ap"
                // matches "Apple" and "Grape".
                source = _allProducts.Where(x => x.Entity.Title.ToLower().Contains(SearchingString.ToLower()));
            }
            else
            {
                source = _allProducts;
            }

            if (catid != 0)
            {
                source = source.Where(x => x.Entity.ProductCategoryId == catid);
            }

            // Products is an auto-property, so a new collection needs an explicit change
            // notification.
            Products = new ObservableCollection<SelectableItem<Product>>(source);
            OnPropertyChanged(nameof(Products));
        }

        public override void OnDialogOpen(IEnumerable<Product>? model)
        {
            // The ids of the products already chosen, which are pre-ticked once the data loads.
            IEnumerable<int> ids = Enumerable.Empty<int>();
            if (model != null)
            {
                ids = model.Select(x => x.Id);
            }

            Task.Run(LoadData).ContinueWith(t =>
                    {
                        // If loading fails, the dialog is still initialized with no categories, so
                        // it shows only the "All" entry and an error message.
                        if (t.IsFaulted)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Initialize(new List<ProductCategory>(), ids);
                                MessageBox.Show(t.Exception?.GetBaseException().Message);
                            });
                            return;
                        }
                        Application.Current.Dispatcher.Invoke(() => Initialize(t.Result, ids));
                    });
        }

        public async Task<List<ProductCategory>> LoadData()
        {
            return await _categoryApiService.GetAllCategories(true);
        }

        public void Initialize(List<ProductCategory> cats, IEnumerable<int> selectedProductIds)
        {
            _allProducts = new List<SelectableItem<Product>>();
            // A placeholder "All" category with default Id 0 always sits first in the category
            // list.
            _categories = new List<ProductCategory>()
            {
                new ProductCategory()
                {
                   Title = Properties.Resources.All,
                }
            };
            _categories.AddRange(cats);

            foreach (var category in _categories)
            {
                // The placeholder has no products of its own, so it is skipped.
                if (category.Id != 0)
                {
                    foreach (var product in category.Products)
                    {
                        var selected = selectedProductIds.Any(z => z == product.Id);
                        // Each product is linked back to the category it was loaded under.
                        product.ProductCategory = category;
                        var selectable = new SelectableItem<Product>(product, selected);

                        _allProducts.Add(selectable);
                        // Items are appended to the existing Products collection instead of
                        // replacing it.
                        Products.Add(selectable);
                    }
                }
            }

            OnPropertyChanged(nameof(Categories));
        }
    }
}
