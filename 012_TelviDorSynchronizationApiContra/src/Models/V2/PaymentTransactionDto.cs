/*
 * Records one money transaction: time, amount, comment, a PaymentTransactionType enum value, the
 * payment method's string GuidId, a category item, the creating worker and the shift.
 * AssignedToWorkerId is the only optional link and stays null when unset. Url is fixed as
 * "PaymentTransaction".
 */
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class PaymentTransactionDto : IDto
    {
        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public string Comment { get; set; }

        public decimal Amount { get; set; }

        public PaymentTransactionType PaymentTransactionType { get; set; }

        public string PaymentMethodGuidId { get; set; }

        public int PaymentTransactionCategoryItemId { get; set; }

        public int CreatedWorkerId { get; set; }

        public int? AssignedToWorkerId { get; set; }

        public int ShiftId { get; set; }

        public string Url { get { return "PaymentTransaction"; } }
    }
}
