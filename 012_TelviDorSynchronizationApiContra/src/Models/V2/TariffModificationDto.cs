namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    /// <summary>
    /// TariffId carries the tariff's server id (ArticulId).
    /// </summary>
    public class TariffModificationDto : IDto
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public decimal Price { get; set; }

        public bool IsDeleted { get; set; }

        public int TariffId { get; set; }

        public string Url => "tariff/modification";
    }
}
