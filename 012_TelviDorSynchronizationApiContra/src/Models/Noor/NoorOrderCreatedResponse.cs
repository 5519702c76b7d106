/*
 * Result of creating a Noor order: the local online order id and stage, plus Noor's own order id
 * and display id.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.Noor
{
    public class NoorOrderCreatedResponse
    {
        public int OnlineOrderId { get; set; }
        public int Stage { get; set; }
        public string NoorOrderId { get; set; }
        public string NoorDisplayId { get; set; }
    }
}
