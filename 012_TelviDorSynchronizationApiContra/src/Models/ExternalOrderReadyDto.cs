/*
 * Links one order's ids across systems; the WebEvnovik id is nullable, the other two are not.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class ExternalOrderReadyDto
    {
        public int? WebEvnovikOrderId { get; set; }

        public int OnlineOrderId { get; set; }
        public int DesktopOrderId { get; set; }
    }
}
