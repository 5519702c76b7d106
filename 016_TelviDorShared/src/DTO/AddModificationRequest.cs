/*
 * Request to attach a tariff modification to an order for a worker, and its response type, which
 * adds nothing to StartServiceResponse.
 */
namespace TelviDor.Shared.DTO
{
    public class AddModificationRequest
    {
        public int OrderId { get; set; }

        public int WorkerId { get; set; }

        public int TariffModificationId { get; set; }
    }
    public class AddMoficationResponse : StartServiceResponse
    {
        public AddMoficationResponse()
        {

        }
    }
}
