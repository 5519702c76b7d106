/*
 * Holds an evaluation result: decimal prices, two optional times that stay null when no value is
 * given, and whole-number distances and stage.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.Noor
{
    public class NoorEvalResponse
    {
        public decimal TotalDeliveryPrice { get; set; }

        public decimal AdditionalFixedPrice { get; set; }

        public DateTime? EtaToPu { get; set; }

        public DateTime? EtaToDel { get; set; }
        public int OrderDistance { get; set; }
        public int DeadHeadDistance { get; set; }
        public int EvaluatedStage { get; set; }
    }
}
