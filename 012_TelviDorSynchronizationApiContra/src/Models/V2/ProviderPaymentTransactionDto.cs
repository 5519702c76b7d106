/*
 * Records an amount paid, with its time and the worker, shift and provider ids. None of these
 * fields is nullable. Url is "ProviderPaymentTransaction".
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class ProviderPaymentTransactionDto : IDto
    {
        public int Id { get; set; }
        public decimal Amount { get; set; }
        public DateTime CreatedAt { get; set; }
        public int WorkerId { get; set; }
        public int ShiftId { get; set; }
        public int ProviderId { get; set; }

        public string Url { get { return "ProviderPaymentTransaction"; } }
    }
}
