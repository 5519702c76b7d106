/*
 * Carries an account's id, title, current and starting balance and type, with flags marking it as
 * main or total.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class AccountDto
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public decimal Balance { get; set; }
        public decimal StartingBalance { get; set; }

        public AccountType Type { get; set; }

        public bool IsMain { get; set; }
        public bool IsTotal { get; set; }
    }
}
