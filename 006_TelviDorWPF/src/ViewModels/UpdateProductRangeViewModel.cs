/*
 * Drives a dialog that applies one set of field values to many products at once. The user picks
 * product ids in a nested selection dialog and fills Product. The user also moves printers from
 * Printers into ProductPrinters by selecting them and moves them back with
 * RemovePrinterPlaceCommand. Initialize loads categories, printers and warehouses in the
 * background. Confirm checks the ICPS and barcode lengths, copies the chosen ids into Product and
 * sends it to UpdateProductsRange, closing the dialog only on a successful result.
 */
using ModernWpf.Controls;
using Prism.Commands;
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class UpdateProductRangeViewModel : ItemDialogViewModelBase<object>
    {
        private readonly IApiClient _apiClient;
        private readonly ICategoryApiService _categoryApiService;
        private readonly IPrinterPlaceApiService _printerPlaceApiService;
        private readonly IDialogNavigationService _dialogNavigationService;

        /// <summary>
        /// Ids of the chosen products. The list is replaced after each successful selection, and
        /// SelectedProductsCount and CanConfirm read it.
        /// </summary>
        private List<int> _selectedProducts;
        private Warehouse _selectedWarehouse;

        public ICommand OpenSelectProductsCommand { get; set; }
        public int SelectedProductsCount => _selectedProducts.Count;
        public IEnumerable<EnumItem<PrintProductPropertyItem>> PrintProductPropertyItems { get; set; }
        public UpdateRangeProductDto Product { get; set; } = new UpdateRangeProductDto();
        public ObservableCollection<ProductCategory> Categories { get; set; } = new ObservableCollection<ProductCategory>();
        public ObservableCollection<PrinterPlace> Printers { get; set; } = new ObservableCollection<PrinterPlace>();
        public ObservableCollection<PrinterPlace> ProductPrinters { get; set; } = new ObservableCollection<PrinterPlace>();
        public ObservableCollection<Warehouse> Warehouses { get; set; } = new ObservableCollection<Warehouse>();
        public IEnumerable<EnumItem<MeasureUnit>> MeasureUnits { get; set; }

        public DelegateCommand<PrinterPlace> RemovePrinterPlaceCommand { get; set; }
        public Warehouse SelectedWarehouse
        {
            get => _selectedWarehouse;
            set => SetProperty(ref _selectedWarehouse, value);
        }

        public double Width { get; set; }
        public double Height { get; set; }

        public bool DisplayWarehouse { get; }

        /// <summary>
        /// While this is true, the SelectedPrinter callback returns without moving anything. It is
        /// set only for the duration of ExecuteRemovePrinterPlaceCommand.
        /// </summary>
        private bool _manullyRemovePrinter = false;
        private PrinterPlace _selectedPrinter;

        public PrinterPlace SelectedPrinter
        {
            get => _selectedPrinter;
            set
            {
                // Choosing a printer moves it from Printers to ProductPrinters. A null selection,
                // an Id of 0 or a manual removal in progress is ignored.
                SetProperty(ref _selectedPrinter, value, () =>
                {
                    if (value == null || value.Id == 0 || _manullyRemovePrinter)
                    {
                        return;
                    }

                    Printers.Remove(value);
                    ProductPrinters.Add(value);
                });
            }
        }

        public UpdateProductRangeViewModel(ModalNavigationStore storeBase,
                                           HeigthWidthStore heightWidthStore,
                                           GlobalApplicationSettingStore setting,
                                           IApiClient apiClient,
                                           ICategoryApiService categoryApiService,
                                           IDialogNavigationService dialogNavigationService,
                                           IPrinterPlaceApiService printerPlaceApiService) : base(storeBase)
        {
            OpenSelectProductsCommand = new DelegateCommand(async () => await OpenSelectProductsModal());
            _apiClient = apiClient;
            _categoryApiService = categoryApiService;
            _dialogNavigationService = dialogNavigationService;
            _selectedProducts = new List<int>();
            PrintProductPropertyItems = new List<EnumItem<PrintProductPropertyItem>>(EnumItemStorage.GeneratePrintProductPropertyItems());
            MeasureUnits = new List<EnumItem<MeasureUnit>>(EnumItemStorage.GenerateMeasusreUnits());
            RemovePrinterPlaceCommand = new DelegateCommand<PrinterPlace>(ExecuteRemovePrinterPlaceCommand);
            DisplayWarehouse = setting.IsOffLine;
            // The dialog is made 100 units narrower than the width held in the store.
            Width = heightWidthStore.ActualWidth - 100;
            Height = heightWidthStore.LayoutContentHeigth;
            // Not awaited, so the constructor finishes before the lists are filled.
            Initialize();
            _printerPlaceApiService = printerPlaceApiService;
        }

        private void ExecuteRemovePrinterPlaceCommand(PrinterPlace printerPlace)
        {
            _manullyRemovePrinter = true;
            ProductPrinters.Remove(printerPlace);
            Printers.Add(printerPlace);
            _manullyRemovePrinter = false;
        }

        /// <summary>
        /// Runs both checks, and when both fail the barcode message wins because it is assigned
        /// last. For example, an Icps of 10 characters and a BarCode of 5 gives BarcodeLengthError.
        /// Blank values pass both checks.
        /// </summary>
        public virtual bool IsValid(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!string.IsNullOrWhiteSpace(Product.Icps) && Product.Icps.Length != 17)
            {
                errorMessage = Resources.IcpsLengthError;
            }

            if (!IsValidBarCode())
            {
                errorMessage = Resources.BarcodeLengthError;
            }

            return errorMessage == string.Empty;
        }

        private bool IsValidBarCode()
        {
            // A blank barcode or one of exactly 13 or 8 characters passes. A 12-character barcode
            // fails.
            return string.IsNullOrWhiteSpace(Product.BarCode) || Product.BarCode.Length == 13 || Product.BarCode.Length == 8;
        }

        /// <summary>
        /// An invalid product shows the message and leaves the dialog open. A null or unsuccessful
        /// result also leaves it open without a message, and an exception shows a generic error.
        /// </summary>
        public override async Task ExecuteConfirmCommand()
        {
            if (!IsValid(out string errorMessage))
            {
                MessageBox.Show(errorMessage);
                return;
            }

            Product.ProductsId = _selectedProducts;
            // Without a selected warehouse, 0 is sent.
            Product.WarehouseId = SelectedWarehouse?.Id ?? 0;
            // Select is deferred, so the ids come from ProductPrinters when PrintersIds is
            // enumerated.
            Product.PrintersIds = ProductPrinters.Select(t => t.Id);

            try
            {
                Result result = await _apiClient.UpdateProductsRange(Product);

                if (result is not null && result.IsSuccess)
                {
                    CloseDialogOnSuccess();
                }
            }
            catch (Exception)
            {
                MessageBox.Show(Resources.SomethingWentWrong);
            }
        }

        private async Task Initialize()
        {
            List<ProductCategory> categories = await _categoryApiService.GetAllCategories(false);
            // Only the first page of up to 10000 printers is requested.
            PaginationObject<PrinterPlace> printers = await _printerPlaceApiService.Get(1, 10000);
            IEnumerable<Warehouse> warehouses = await _apiClient.GetAllWarehouses();
            // The bound collections are filled on the UI thread. The first warehouse becomes the
            // default, or null if the list is empty.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Warehouses.AddRange(warehouses);
                Categories.AddRange(categories);
                Printers.AddRange(printers.Items);
                SelectedWarehouse = Warehouses.FirstOrDefault();
            });
        }

        private async Task OpenSelectProductsModal()
        {
            // The current ids are wrapped as Product objects with only Id set and passed as the
            // dialog's starting value.
            IEnumerable<Product> selectedProductsValue = _selectedProducts.Select(t => new Product() { Id = t });
            ModelDialogParameter<IEnumerable<Product>> selectProductsResult = await _dialogNavigationService.ShowDialogAsync<SelectMultipleProductsListViewModel, IEnumerable<Product>>(selectedProductsValue);
            // Makes this view model the store's current view model again once the nested dialog
            // has returned.
            _storeBase.CurrentViewModel = this;

            if (!selectProductsResult.IsSuccess)
            {
                return;
            }

            // Replaces the whole selection, then raises change notifications so the count and the
            // Confirm state refresh.
            _selectedProducts = selectProductsResult.Value.Select(t => t.Id).ToList();
            OnPropertyChanged(nameof(SelectedProductsCount));
            OnPropertyChanged(nameof(CanConfirm));
        }

        /// <summary>
        /// Confirm stays disabled until at least one product has been selected.
        /// </summary>
        public override bool CanConfirm => _selectedProducts.Any();
    }
}
