/*
 * Shared transaction fields plus an optional link to an AccountTransaction.
 */
namespace TelviDor.Domain.Entities
{
    public class AccountTransactionHistory : AccountTransactionBase
    {
        public int? AccountTransactionId { get; set; }
        public AccountTransaction AccountTransaction { get; set; }
    }
}
