/*
 * Holds just a customer id.
 */
namespace TelviDor.Shared.DTO
{
    public class CustomerCreationDto
    {
        public int Id { get; set; }
    }
}
