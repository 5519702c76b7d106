/*
 * Yumio-specific shapes: a price evaluation reply and an order made of address, pricing and
 * courier parts. Unlike the shared delivery DTOs, pricing here is decimal, and each address folds
 * the contact phone and name into one type.
 */
namespace TelviDor.Shared.DTO
{
    public class YumioEvaluationResponse
    {
        /// <summary>
        /// The only constructor, so every evaluation reply is built with its price.
        /// </summary>
        public YumioEvaluationResponse(decimal price)
        {
            Price = price;
        }

        public decimal Price { get; set; }
    }

    public class YumioOrderDto
    {
        public int Id { get; set; }
        public string ExternalOrderId { get; set; }
        /// <summary>
        /// Carries both an int Stage and a string Status, and nothing here links the two.
        /// </summary>
        public int Stage { get; set; }
        public string PaymentType { get; set; }
        public string Status { get; set; }
        public YumioDetailAddress Origin { get; set; }
        public YumioDetailAddress Destination { get; set; }
        public YumioDetailPricing Pricing { get; set; }
        public YumioDetailCourier Courier { get; set; }
    }
    public class YumioDetailAddress
    {
        public string Address { get; set; }
        public string Comment { get; set; }
        public string Phone { get; set; }
        public string Name { get; set; }
    }
    public class YumioDetailPricing
    {
        public decimal Total { get; set; }
        public decimal DeliveryPrice { get; set; }
        public decimal ProductsPrice { get; set; }
    }
    public class YumioDetailCourier
    {
        public string Name { get; set; }
        public string Phone { get; set; }
    }
}
