/*
 * Describes one item inside a transaction category, linked back to it by
 * PaymentTransactionCategoryId. It carries its own Url, "PaymentTransactionCategory/Item", which
 * differs from the parent category's path.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class PaymentTransactionCategoryItemDto : IDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int PaymentTransactionCategoryId { get; set; }
        public bool DisplayInTheCash { get; set; }
        public bool IsDeleted { get; set; }
        public int TransactionCategoryType { get; set; }

        public string Url { get { return "PaymentTransactionCategory/Item"; } }
    }
}
