/*
 * Changes only a card's title and auto-withdrawal flag, selected by id; number and expiry are
 * absent.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Shared.DTO
{
    public class UserCardUpdateDto
    {
        public int Id { get; set; }


        public string Title { get; set; }

        public bool AutoWithdrawal { get; set; }
    }
}
