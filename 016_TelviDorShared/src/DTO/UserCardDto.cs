/*
 * Shows a saved user card: id, title, card number, expiry kept as a string, and an auto-withdrawal
 * flag.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Shared.DTO
{
    public class UserCardDto
    {
        public int Id { get; set; }


        public string Title { get; set; }

        public string CardNumber { get; set; }

        public string ExpiredAt { get; set; }
        public bool AutoWithdrawal { get; set; }
    }
}
