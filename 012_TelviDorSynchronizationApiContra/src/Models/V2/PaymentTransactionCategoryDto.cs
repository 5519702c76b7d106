/*
 * Describes a transaction category together with its items. PaymentTransactionCategoryItems is not
 * initialized, so it is null unless set. Url is fixed as "PaymentTransactionCategory".
 */
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class PaymentTransactionCategoryDto : IDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool IsMain { get; set; }
        public bool IsDeleted { get; set; }
        public int Type { get; set; }
        public IEnumerable<PaymentTransactionCategoryItemDto> PaymentTransactionCategoryItems { get; set; }

        public string Url { get { return "PaymentTransactionCategory"; } }
    }
}
