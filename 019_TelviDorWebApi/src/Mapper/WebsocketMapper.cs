/*
 * Copies fields from incoming websocket and sync contract objects onto existing domain entities in
 * place, so callers pass an entity they already hold, either loaded or new. The remote Id goes
 * into ArticulId and SyncId is copied, while the entity's own Id is never touched. Product,
 * category and worker values overwrite the target's fields without merging. The WebEvnovikProduct
 * overload carries numeric codes that it casts to the entity's enums.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Websocket;
using TelviDor.Domain.Enumerations;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.WebApi.Mapper
{
    public static class WebsocketMapper
    {
        /// <summary>
        /// Mutates the given Product and returns nothing. Fields not listed here, such as category
        /// links, keep their current values.
        /// </summary>
        public static void Set(this WebsocketProduct websocketProduct, Product product)
        {
            product.UseInServicePercentage = websocketProduct.UseInServicePercentage;
            product.Icps = websocketProduct.Icps;
            product.BarCode = websocketProduct.Barcode;
            product.Title = websocketProduct.Title;
            product.InSale = websocketProduct.InSale;
            product.IsCombo = websocketProduct.IsCombo;
            product.IsDeleted = websocketProduct.IsDeleted;
            product.Price = websocketProduct.Price;
            product.Priority = websocketProduct.Priority;
            product.Description = websocketProduct.Description;
            product.Measure = websocketProduct.Measure;
            product.PackageCode = websocketProduct.PackageCode;
            product.MeasureUnit = websocketProduct.MeasureUnit;
            product.UseLabel = websocketProduct.UseLabel;
            product.IsCatchWeight = websocketProduct.IsCatchWeight;
            product.BarCodePrinterId = websocketProduct.BarCodePrinterId;
            product.PrintProductPropertyItem = websocketProduct.PrintProductPropertyItem;
            product.PackageCodeRu = websocketProduct.PackageCodeRu;
            product.PackageCodeUz = websocketProduct.PackageCodeUz;
            product.OwnerType = websocketProduct.OwnerType;
            product.SyncId = websocketProduct.SyncId;
            // The sender's Id is stored as ArticulId, leaving the local primary key unchanged.
            product.ArticulId = websocketProduct.Id;
        }
        
        /// <summary>
        /// Only the fields listed here are overwritten. The entity's parent category is left as it
        /// is.
        /// </summary>
        public static void Set(this WebsocketCategory websocketCategory, ProductCategory productCategory)
        {
            productCategory.ArticulId = websocketCategory.Id;
            productCategory.SyncId = websocketCategory.SyncId;
            productCategory.InSale = websocketCategory.InSale;
            productCategory.IsDeleted = websocketCategory.IsDeleted;
            productCategory.Title = websocketCategory.Title;
            productCategory.Priority = websocketCategory.Priority;
            productCategory.ProductsPerRow = websocketCategory.ProductsPerRow;
        }

        /// <summary>
        /// Same role as the websocket product Set but from the sync contract type, so the local Id
        /// is again left alone. PrintProductPropertyItem, MeasureUnit and OwnerType arrive as
        /// numbers and are cast to enums. A C# enum cast does not check that the number is a
        /// defined member.
        /// </summary>
        public static void Map(this WebEvnovikProduct webEvnovikProduct, Product productToMap)
        {
            productToMap.ArticulId = webEvnovikProduct.Id;
            productToMap.SyncId = webEvnovikProduct.SyncId;
            productToMap.UseInServicePercentage = webEvnovikProduct.UseInServicePercentage;
            productToMap.Title = webEvnovikProduct.Title;
            productToMap.InSale = webEvnovikProduct.InSale;
            productToMap.IsDeleted = webEvnovikProduct.IsDeleted;
            productToMap.Price = webEvnovikProduct.Price;
            productToMap.BarCode = webEvnovikProduct.Barcode;
            productToMap.Icps = webEvnovikProduct.Icps;
            productToMap.IsCombo = webEvnovikProduct.IsCombo;
            productToMap.Priority = webEvnovikProduct.Priority;
            productToMap.PackageCode = webEvnovikProduct.PackageCode;
            productToMap.Measure = webEvnovikProduct.Measure;
            productToMap.IsCatchWeight = webEvnovikProduct.IsCatchWeight;
            productToMap.BarCodePrinterId = webEvnovikProduct.BarCodePrinterId;
            productToMap.UseLabel = webEvnovikProduct.UseLabel;
            productToMap.PackageCodeRu = webEvnovikProduct.PackageCodeRu;
            productToMap.PackageCodeUz = webEvnovikProduct.PackageCodeUz;
            productToMap.Description = webEvnovikProduct.Description;
            productToMap.PrintProductPropertyItem = (PrintProductPropertyItem)webEvnovikProduct.PrintProductPropertyItem;
            productToMap.MeasureUnit = (MeasureUnit)webEvnovikProduct.MeasureUnit;
            productToMap.OwnerType = (OwnerType)webEvnovikProduct.OwnerType;
        }
        
        /// <summary>
        /// WorkerType is cast from its numeric form. SwipeCardCode is copied along with the profile
        /// fields.
        /// </summary>
        public static void Set(this WebsocketWorker websocketWorker, Worker worker)
        {
            worker.ArticulId = websocketWorker.Id;
            worker.WorkerType = (WorkerType)websocketWorker.WorkerType;
            worker.Code = websocketWorker.Code;
            worker.IsDeleted = websocketWorker.IsDeleted;
            worker.Name = websocketWorker.Name;
            worker.Percent = websocketWorker.Percent;
            worker.PhoneNumber = websocketWorker.PhoneNumber;
            worker.SwipeCardCode = websocketWorker.SwipeCardCode;
            // A new Courier object is assigned on every call, even for workers that are not
            // couriers, so any Courier the worker already had is replaced and keeps only plate
            // number and car title.
            worker.Courier = new Courier
            {
                CarPlateNumber = websocketWorker.CarPlateNumber,
                CarTittle = websocketWorker.CarTitle
            };
        }
    }
}
