/*
 * Carries a full product record: identifiers, a category link by id and by optional SyncId,
 * prices, codes, packaging, measure, image data and printing options. ImageBytes is a raw byte
 * array that JSON serializers write as a base64 string, sent together with ImageHash and
 * ImageExtension.
 */
using System;
using System.Text.Json.Serialization;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class ProductDto : IDto
    {
        public int Id { get; set; }

        public Guid? SyncId { get; set; }

        public int ArticulId { get; set; }

        public string Title { get; set; }

        public decimal Price { get; set; }

        public bool InSale { get; set; }

        public int ProductCategoryId { get; set; }

        public Guid? ProductCategorySyncId { get; set; }

        public bool IsDeleted { get; set; }

        public bool UseLabel { get; set; }

        public bool UseInServicePercentage { get; set; }

        public decimal SelfPrice { get; set; }

        public string Icps { get; set; }

        public string Barcode { get; set; }

        public string PackageCode { get; set; }

        public string Description { get; set; }

        public int Priority { get; set; }

        public int MeasureUnit { get; set; }

        public int? WarehouseId { get; set; }

        public decimal Measure { get; set; }

        public byte[] ImageBytes { get; set; }

        public string ImageHash { get; set; }

        public string ImageExtension { get; set; }

        public bool IsCatchWeight { get; set; }

        public int BarCodePrinterId { get; set; }

        public int PrintProductPropertyItem { get; set; }

        public string PackageCodeRu { get; set; }

        public string PackageCodeUz { get; set; }

        public int OwnerType { get; set; }

        /// <summary>
        /// This JsonIgnore comes from System.Text.Json.Serialization, so System.Text.Json leaves
        /// Url out of its output. A Newtonsoft.Json serializer does not honor this attribute and
        /// would still write Url.
        /// </summary>
        [JsonIgnore]
        public string Url
        {
            get
            {
                return "product";
            }
        }
    }
}
