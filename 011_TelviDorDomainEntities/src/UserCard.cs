/*
 * A saved card with title, number, expiry text, auto-withdrawal flag and soft-delete flag.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class UserCard : BaseEntity
    {
        public string Title { get; set; }
        public string CardNumber { get; set; }
        // format YYYYMM, 202308
        public string ExpiredAt { get; set; }
        public bool AutoWithdrawal { get; set; }

        public bool IsDeleted { get; set; }

    }
}
