/*
 * Menu snapshot of categories, products, printers and favourite products. Most cross-references
 * use both an int id and a sync GUID: categories point to a parent, products to a category, and
 * combo items and favourites to a product. Products list their printers by GUID only.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class WebEvnovikMenu
    {
        public IEnumerable<WebEvnovikCategory> Categories { get; set; }

        public IEnumerable<WebEvnovikProduct> Products { get; set; }
        
        public IEnumerable<WebEvnovikPrinter> Printers { get; set; }
        
        public IEnumerable<WebEvnovikFavouriteProduct> FavouriteProducts { get; set; }
    }
    
    public class WebEvnovikCategory
    {
        public int Id { get; set; }
        public Guid SyncId { get; set; }
        /// <summary>
        /// The parent is nullable in both its GUID and id forms; nothing in this type keeps the two
        /// in agreement.
        /// </summary>
        public Guid? ParentCategorySyncId { get; set; }
        public string Title { get; set; }
        public bool IsDeleted { get; set; }
        public bool InSale { get; set; }
        public string Image { get; set; }
        public string ImageHash { get; set; }
        public int Priority { get; set; }

        public int ProductsPerRow { get; set; }

        public int? ParentCategoryId { get; set; }
    }
    
    public class WebEvnovikProduct
    {
        public int Id { get; set; }
        public Guid SyncId { get; set; }
        public string Title { get; set; }
        public decimal Price { get; set; }
        public bool InSale { get; set; }
        public int ProductCategoryId { get; set; }
        /// <summary>
        /// A product's category is required in both forms, since neither ProductCategoryId nor
        /// ProductCategorySyncId is nullable.
        /// </summary>
        public Guid ProductCategorySyncId { get; set; }
        public bool IsDeleted { get; set; }
        public bool UseInServicePercentage { get; set; }
        public bool IsCombo { get; set; }
        public bool UseLabel { get; set; }
        public string Image { get; set; }
        public string Icps { get; set; }
        public string Barcode { get; set; }
        public string Description { get; set; }
        public string PackageCode { get; set; }
        public int Priority { get; set; }
        public int MeasureUnit { get; set; }
        public decimal Measure { get; set; }
        public int WarehouseId { get; set; }
        public bool IsCatchWeight { get; set; }
        public int BarCodePrinterId { get; set; }
        public int PrintProductPropertyItem { get; set; }
        
        public string PackageCodeRu { get; set; }
        public string PackageCodeUz { get; set; }
        public int OwnerType { get; set; }
        
        /// <summary>
        /// Printers are listed by GUID, to match WebEvnovikPrinter.SyncId, because that type has no
        /// int id.
        /// </summary>
        public IEnumerable<Guid> PrintersId { get; set; }
        /// <summary>
        /// Combo entries use decimal counts, so fractions such as 0.5 fit.
        /// </summary>
        public IEnumerable<WebEvnovikPrinterProductComboItem> ComboItems { get; set; }
    }
    
    public class WebEvnovikPrinter
    {
        public string PrinterName { get; set; }
        public string Title { get; set; }
        public Guid SyncId { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class WebEvnovikPrinterProductComboItem
    {
        /// <summary>
        /// Each combo item names a product both by GUID and by id, together with its count.
        /// </summary>
        public Guid ComboProductSyncId { get; set; }
        public int ComboProductId { get; set; }
        public decimal Count { get; set; }
    }
    
    /// <summary>
    /// Positional record, so value equality, deconstruction and init-only properties come from the
    /// declaration itself.
    /// </summary>
    public record WebEvnovikFavouriteProduct(int Priority, int ProductId, Guid ProductSyncId);
}
