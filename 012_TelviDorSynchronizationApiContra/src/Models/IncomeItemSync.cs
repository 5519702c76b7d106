/*
 * One line of an income, giving the count and price of an ingredient and linking it by integer ids
 * to its income and worker.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class IncomeItemSync : SyncBase
    {
        /// <summary>
        /// Count is decimal while Price below is double.
        /// </summary>
        [JsonProperty("count")]
        public decimal Count { get; set; }

        [JsonProperty("worker")]
        public int WorkerId { get; set; }
        [JsonProperty("ingredient")]
        public int IngredientId { get; set; }

        [JsonProperty("income")]
        public int IncomeId { get; set; }
        [JsonProperty("price")]
        public double Price { get; set; }
    }
}
