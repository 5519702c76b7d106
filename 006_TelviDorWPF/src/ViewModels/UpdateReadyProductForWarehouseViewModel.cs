/*
 * A dialog that changes the stored remainder of one ready-product warehouse record. OnDialogOpen
 * keeps the record, seeds Count from its remainder and loads the related product in the background
 * for display. Confirm sends only the record's Id and the new Count to the warehouse service. It
 * then writes Count into the kept record and, on success, closes the dialog with that record as
 * the result.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Stores;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class UpdateReadyProductForWarehouseViewModel : ItemDialogViewModelBase<ReadyProductWarehouse>
    {
        private ReadyProductWarehouse _readyProductWarehouse;

        private decimal _count;
        private readonly IWarehouseApiService _warehouseApiService;
        private readonly IProductApiService _productApiService;
        private Product _product;

        public Product Product
        {
            get { return _product; }
            set { SetProperty(ref _product, value); }
        }


        public decimal Count
        {
            get { return _count; }
            set
            {
                SetProperty(ref _count, value);
                // CanConfirm depends on Count, so it is raised here. For example, Count 0 disables
                // confirm and Count 3 enables it.
                OnPropertyChanged(nameof(CanConfirm));
            }
        }

        public UpdateReadyProductForWarehouseViewModel(ModalNavigationStore storeBase,
            IWarehouseApiService warehouseApiService, IProductApiService productApiService) : base(storeBase)
        {
            _warehouseApiService = warehouseApiService;
            _productApiService = productApiService;
            Title = "Изменение остатка";
        }

        public override bool CanConfirm => Count > 0;

        public override async Task ExecuteConfirmCommand()
        {
            // Only Id and Remainder are filled in the request, and the other fields stay at their
            // defaults.
            var success = await _warehouseApiService.ChangeReadyProudctWarehouseRemainder(new ReadyProductWarehouse
            {
                Id = _readyProductWarehouse.Id,
                Remainder = Count,
            });

            _readyProductWarehouse.Remainder = Count;
            if (success)
            {
                CloseDialogOnSuccess(_readyProductWarehouse);
            }
        }

        public override void OnDialogOpen(ReadyProductWarehouse model)
        {
            _readyProductWarehouse = model;
            Count = _readyProductWarehouse.Remainder;

            // The product loads on a pool thread without being awaited, and the Product setter
            // notifies bindings when it arrives.
            Task.Run(async () =>
            {
                var product = await _productApiService.GetProduct(model.ProductId);
                Product = product;
            });
        }
    }
}
