/*
 * A dialog that attaches a product to the ready-product warehouse with a starting remainder. The
 * constructor starts a background load of every product into AllProducts. Typed text filters that
 * list into Products for an auto-suggest box, and a chosen suggestion sets SelectedProduct.
 * CanConfirm depends on both Count and the selection. Confirm sends one active
 * ReadyProductWarehouse record to the warehouse service and closes the dialog only when the call
 * reports success.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Stores;
using ModernWpf.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class CreateReadyProductForWarehouseViewModel : ItemDialogViewModelBase<ReadyProductWarehouse>
    {
        private ObservableCollection<Product> _products;
        private readonly IWarehouseApiService _warehouseApiService;

        public IEnumerable<Product> AllProducts { get; set; }

        public ObservableCollection<Product> Products
        {
            get { return _products; }
            set { SetProperty(ref _products, value); }
        }


        /// <summary>
        /// SelectedProduct raises no change notification of its own. ExecuteSuggestionChosenCommand
        /// and the Count setter refresh CanConfirm instead.
        /// </summary>
        public Product SelectedProduct { get; set; }
        private decimal _count;
        public decimal Count
        {
            get { return _count; }
            set
            {
                SetProperty(ref _count, value);
                // CanConfirm is computed, so bindings only see its new value when the change is
                // raised by hand after Count changes.
                OnPropertyChanged(nameof(CanConfirm));
            }
        }

        /// <summary>
        /// For example, a chosen product with Count 2.5 gives true. Count 0 or a negative count
        /// gives false even when a product is chosen.
        /// </summary>
        public override bool CanConfirm
        {
            get
            {
                if (SelectedProduct == null)
                {
                    return false;
                }

                if (Count <= 0)
                {
                    return false;
                }

                return true;
            }
        }


        public CreateReadyProductForWarehouseViewModel(ModalNavigationStore modalNavigationStore
            , IWarehouseApiService warehouseApiService, IProductApiService productApiService) : base(modalNavigationStore)
        {
            // Products load in the background. Typing before this finishes finds no matches
            // in ExecuteTextChangedCommand.
            Task.Run(async () =>
            {
                var products = await productApiService.GetAllProducts();
                AllProducts = products;
            });
            Title = Resources.AttachProduct;
            _warehouseApiService = warehouseApiService;


        }

        public override async Task ExecuteConfirmCommand()
        {
            // The record is always sent as active, with ProductId and Remainder taken from the
            // dialog.
            var success = await _warehouseApiService.CreateOrUpdateReadyProduct(new ReadyProductWarehouse
            {
                IsActive = true,
                ProductId = SelectedProduct.Id,
                Remainder = Count
            });

            if (success)
            {
                CloseDialogOnSuccess(null);
            }
        }

        public virtual void ExecuteSuggestionChosenCommand(AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            // A null selection keeps the previously chosen product instead of clearing it.
            if (args.SelectedItem != null)
            {
                this.SelectedProduct = args.SelectedItem as Product;
            }

            OnPropertyChanged(nameof(CanConfirm));
        }
        public virtual void ExecuteTextChangedCommand(string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                // The match is a case-insensitive substring test, done by calling ToUpper on both
                // sides, so "milk" finds a title such as "Milk Shake". A null AllProducts, while
                // the list is still loading, gives an empty result.
                var products = (AllProducts ?? Enumerable.Empty<Product>()).Where(x => x.Title.ToUpper().Contains(text.ToUpper()));
                // Each keystroke replaces the whole collection, so bindings get one property
                // change instead of many item changes.
                Products = new ObservableCollection<Product>(products);
            }
            else
            {
                // Blank input empties the suggestions. The null check covers the case where no
                // search has run yet.
                Products?.Clear();
            }
        }
    }
}
