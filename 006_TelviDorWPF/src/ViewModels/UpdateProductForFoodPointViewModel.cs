/*
 * Product edit dialog for a food point, built on CreateUpdateProductViewModelBase, which supplies
 * Product, BarCode, ProductPrinters and the product service. On confirm it copies the edited
 * fields into an UpdateProductAsFoodPoint object. It sends that object through
 * UpdateFoodPointProduct and closes the dialog only when the call returns true.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Stores;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class UpdateProductForFoodPointViewModel : CreateUpdateProductViewModelBase
    {
        /// <summary>
        /// The services are handed to the base constructor in that constructor's own parameter
        /// order, which differs from the order here.
        /// </summary>
        public UpdateProductForFoodPointViewModel(ModalNavigationStore storeBase,
            IProductApiService productApiService,
            ICategoryApiService categoryApiService,
            IProductGroupApiService productGroupApiService,
            IDialogNavigationService dialogNavigationService,
            IPrinterPlaceApiService printerPlaceApiService) :
            base(storeBase, categoryApiService, printerPlaceApiService, dialogNavigationService, productGroupApiService, productApiService)
        {

        }
        public override async Task ExecuteConfirmCommand()
        {
            // Must run before the DTO is built, since the DTO takes BarCode from Product;
            // otherwise the product's previous barcode would be sent.
            Product.BarCode = BarCode;

            // PrintersIds is a deferred LINQ projection, so the ids are read from ProductPrinters
            // when the sequence is enumerated. No exception handler surrounds this call, so a
            // failing request propagates to the caller.
            if (await _productApiService.UpdateFoodPointProduct(new UpdateProductAsFoodPoint()
            {
                InSale = Product.InSale,
                BarCode = Product.BarCode,
                Icps = Product.Icps,
                Id = Product.Id,
                PackageCode = Product.PackageCode,
                Price = Product.Price,
                PrintProductPropertyItem = Product.PrintProductPropertyItem,
                Priority = Product.Priority,
                ProductCategoryId = Product.ProductCategoryId,
                SelfPrice = Product.SelfPrice,
                Title = Product.Title,
                UseInServicePercentage = Product.UseInServicePercentage,
                PrintersIds = ProductPrinters.Select(x => x.Id),
                Coefficient = Product.Coefficient
            }))
            {
                // The dialog closes with the value 1, not the product, so the caller receives only
                // that number.
                CloseDialogOnSuccess(1);
            }
        }
    }
}
