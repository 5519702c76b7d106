/*
 * Category of payment transactions with a direction, its items, a main flag, a deletion flag and a
 * sync flag.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class PaymentTransactionCategory : BaseEntity, INeedSync, IArticul
    {
        public string Title { get; set; }
        public TransactionCategoryDirection Type { get; set; }

        /// <summary>
        /// Items link back through PaymentTransactionCategoryItem.PaymentTransactionCategoryId.
        /// </summary>
        public ICollection<PaymentTransactionCategoryItem> PaymentTransactionCategoryItems { get; set; }

        public bool NeedSync { get; set; }

        public bool IsMain { get; set; }
        public bool IsDeleted { get; set; }
        public int ArticulId { get; set; }
    }
}
