/*
 * Item under a PaymentTransactionCategory, with its own category type and a DisplayInTheCash flag.
 * It also has a deletion flag, a sync flag and an ArticulId.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    public class PaymentTransactionCategoryItem : BaseEntity, INeedSync, IArticul
    {
        public string Title { get; set; }
        public PaymentTransactionCategoryType TransactionCategoryType { get; set; }

        public int PaymentTransactionCategoryId { get; set; }
        public PaymentTransactionCategory PaymentTransactionCategory { get; set; }

        public bool DisplayInTheCash { get; set; }
        public bool NeedSync { get; set; }
        public bool IsDeleted { get; set; }
        public int ArticulId { get; set; }
    }
}
