/*
 * Describes a payment method by id, title, type code, account and a string GuidId. It carries
 * flags for deletion, IsAvailableOnPos and fiscal handling, and its Url is fixed as
 * "PaymentMethod".
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class PaymentMethodDto : IDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int Type { get; set; }
        public int AccountId { get; set; }
        public string GuidId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsAvailableOnPos { get; set; }
        public bool IsFiscal { get; set; }
        public bool IsFiscalizedExternally { get; set; }

        public string Url { get { return "PaymentMethod"; } }
    }
}
