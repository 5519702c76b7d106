/*
 * Describes a sellable item: title, cost and sale price as decimal(16, 5), priority, sale and
 * deletion flags, barcode and package codes, measure data, an optional warehouse, and sync fields.
 * Navigation properties connect it to its category, price schedule, photos, printer places and
 * modifier groups, and two ProductComboItem collections connect it to combo rows.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class Product : BaseEntity, IArticul, INeedSync, ISyncable
    {
        public string Title { get; set; }
        
        [Column(TypeName = "decimal(16, 5)")]
        public decimal SelfPrice { get; set; }
        
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }
        public int Priority { get; set; }
        public bool InSale { get; set; }
        public int ProductCategoryId { get; set; }
        public int ArticulId { get; set; }
        public bool IsDeleted { get; set; }
        public string Icps { get; set; }
        public string BarCode { get; set; }
        public bool IsCombo { get; set; }
        public string PackageCode { get; set; }
        public string PackageCodeRu { get; set; }
        public string PackageCodeUz { get; set; }
        /// <summary>
        /// This is the one flag in the class that defaults to true, so a new product has it set
        /// unless it is cleared.
        /// </summary>
        public bool UseInServicePercentage { get; set; } = true;
        public bool UseLabel { get; set; }
        public bool NeedSync { get; set; }
        public int BarCodePrinterId { get; set; }
        public bool IsCatchWeight { get; set; }
        public double Coefficient { get; set; }
        public string ImageHash { get; set; }
        public string Description { get; set; }
        public PrintProductPropertyItem PrintProductPropertyItem { get; set; }
        public MeasureUnit MeasureUnit { get; set; }
        /// <summary>
        /// decimal(10, 5) is narrower than the (16, 5) used for prices and leaves five digits
        /// before the decimal point, so the largest value that fits is 99999.99999.
        /// </summary>
        [Column(TypeName = "decimal(10, 5)")]
        public decimal Measure { get; set; }
        public Warehouse Warehouse { get; set; }
        public int? WarehouseId { get; set; }
        public OwnerType OwnerType { get; set; }
        /// <summary>
        /// SyncId is nullable and has no initializer, so a new Product starts with null.
        /// ProductCategory and OrderItemModifier, by contrast, assign a Guid on construction.
        /// </summary>
        public Guid? SyncId { get; set; }
        public ProductType ProductType { get; set; }



        public virtual ProductCategory ProductCategory { get; set; }
        public virtual ProductPriceSchedule ProductPriceSchedule { get; set; }
        public virtual ICollection<ProductPhoto> ProductPhotos { get; set; }
        public virtual ICollection<ProductComboItem> ProductComboItems { get; set; }
        public virtual ICollection<ProductComboItem> ProductComboParents { get; set; }
        public virtual ICollection<ProductPrinterPlace> ProductPrinterPlaces { get; set; }
        public virtual ICollection<PrinterPlace> PrinterPlaces { get; set; }
        public virtual ICollection<ProductModifierGroup> ModifierGroups { get; set; }
        public virtual ICollection<ProductModifier> UsedAsModifierIn { get; set; }
    }
}
