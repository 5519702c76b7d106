/*
 * Tariff transfer object with title, price and deletion flag; Url is fixed to "tariff".
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class TariffDto : IDto
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public decimal Price { get; set; }

        public bool IsDeleted { get; set; }

        public string Url => "tariff";
    }
}
