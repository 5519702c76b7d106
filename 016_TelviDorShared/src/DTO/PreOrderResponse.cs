/*
 * Returns the id of the pre-order that was processed.
 */
namespace TelviDor.Shared.DTO
{
    public class PreOrderResponse
    {
        public PreOrderResponse(int id)
        {
            Id = id;
        }
        public int Id { get; set; }
    }
}
