/*
 * Holds only an id and a self price. Its Url, "product/self-price", differs from the path of
 * ProductPriceDto.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class ProductSelfPriceDto : IDto
    {
        public string Url
        {
            get { return "product/self-price"; }
        }

        public int Id { get; set; }

        public decimal SelfPrice { get; set; }
    }
}
