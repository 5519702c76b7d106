/*
 * Holds the outcome of a card binding: the customer id, the phone, the new card number and the
 * previous one.
 */
namespace TelviDor.API.Interfaces
{
    public class BindCardResultDto
    {
        public string CustomerId { get; set; }
        public string Phone { get; set; }
        public string CardNumber { get; set; }
        public string PreviousCardNumber { get; set; }
    }
}
