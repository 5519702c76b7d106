/*
 * A payment made against an order debt, with amount, time and worker, linked to the debt by id and
 * optionally to a shift.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class PayedOrderDebtSync : SyncBase
    {
        [JsonProperty("created")]
        public DateTime Created { get; set; }
        [JsonProperty("amount")]
        public decimal Amount { get; set; }
        [JsonProperty("worker")]
        public int WorkerId { get; set; }
        [JsonProperty("order_debt")]
        public int OrderDebtId { get; set; }
        [JsonProperty("shift")]
        public int? ShiftId { get; set; }
    }
}
