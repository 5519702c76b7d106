/*
 * Holds the phone and card number sent to bind a card.
 */
namespace TelviDor.API.Interfaces
{
    public class BindCardRequestDto
    {
        public string Phone { get; set; }
        public string CardNumber { get; set; }
    }
}
