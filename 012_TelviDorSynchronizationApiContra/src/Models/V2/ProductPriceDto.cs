/*
 * Pairs a product id with a self price. Url targets "product/selfPrice/array".
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class ProductPriceDto : IDto
    {
        public int Id { get; set; }

        public int ProductId { get; set; }

        public decimal SelfPrice { get; set; }

        public string Url { get { return "product/selfPrice/array"; } }
    }
}
