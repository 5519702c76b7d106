/*
 * Holds a product's image, label flag and barcode, all set through the only constructor.
 */
namespace TelviDor.Shared.DTO
{
    public class ProductKDSDto
    {
        /// <summary>
        /// The arguments map one to one onto the properties.
        /// </summary>
        public ProductKDSDto(int productId, string image, bool useLabel, string barcode)
        {
            ProductId = productId;
            Image = image;
            UseLabel = useLabel;
            Barcode = barcode;
        }
        public int ProductId { get; set; }
        public string Image { get; set; }
        public bool UseLabel { get; set; }
        public string Barcode { get; set; }
    }
}
