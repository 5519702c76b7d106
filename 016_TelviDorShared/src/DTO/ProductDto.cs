/*
 * Carries the full set of product data: pricing, codes, sale and service flags, measurement,
 * warehouse and printer ids, an optional photo, combo contents and a recipe. PhotoDto carries raw
 * image bytes and a file extension.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Models;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class ProductDto
    {
        public int Id { get; set; }
        /// <summary>
        /// ImageChanged is a flag independent of ProductPhotoDto, and nothing here keeps the two
        /// consistent.
        /// </summary>
        public bool ImageChanged { get; set; }
        public string Title { get; set; }
        public decimal SelfPrice { get; set; }
        public decimal Price { get; set; }
        public int Priority { get; set; }
        public bool InSale { get; set; }
        public int ProductCategoryId { get; set; }
        public string Icps { get; set; }
        public string BarCode { get; set; }
        public bool UseInServicePercentage { get; set; }
        public bool IsCombo { get; set; }
        public bool UseLabel { get; set; }
        public string PackageCode { get; set; }
        public string PackageCodeRu { get; set; }
        public string PackageCodeUz { get; set; }
        public double Coefficient { get; set; }
        public string Description { get; set; }
        public decimal Measure { get; set; }
        public MeasureUnit MeasureUnit { get; set; }
        public int WarehouseId { get; set; }
        public int BarCodePrinterId { get; set; }
        public bool IsCatchWeight { get; set; }
        public PhotoDto ProductPhotoDto { get; set; }
        public OwnerType OwnerType { get; set; }
        public PrintProductPropertyItem PrintProductPropertyItem { get; set; }
        /// <summary>
        /// Combo contents can arrive in two forms, as id-and-count pairs and as ProductComboItem
        /// entities. Nothing here keeps the two in step.
        /// </summary>
        public IEnumerable<IdAndCount<decimal>> ProductComboItemsId { get; set; }
        public IEnumerable<int> PrintersIds { get; set; }
        public List<ProductComboItem> ProductComboItems { get; set; }
        public EntityRecipeDto Recipe { get; set; }
    }

    public class PhotoDto
    {
        public byte[] ImagesByte { get; set; }
        public string Extension { get; set; }
    }
}
