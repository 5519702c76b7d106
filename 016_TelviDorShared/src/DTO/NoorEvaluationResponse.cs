/*
 * Holds a delivery evaluation result: total and additional fixed price, ETAs to pickup and to
 * delivery, order and dead-head distances, the evaluated stage, server time, and the seconds
 * remaining to pickup and to delivery.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class NoorEvaluationResponse
    {
        /// <summary>
        /// Each argument goes to its matching property; no assignment depends on another, so their
        /// order does not matter.
        /// </summary>
        public NoorEvaluationResponse(
            decimal totalDeliveryPrice,
            decimal additionalFixedPrice,
            DateTime? etaToPu,
            DateTime? etaToDel,
            int orderDistance,
            int deadHeadDistance,
            int evaluatedStage,
            DateTimeOffset serverTimeUtc,
            int? remainingToPuSec,
            int? remainingToDelSec)
        {
            TotalDeliveryPrice = totalDeliveryPrice;
            EtaToPu = etaToPu;
            EtaToDel = etaToDel;
            OrderDistance = orderDistance;
            DeadHeadDistance = deadHeadDistance;
            EvaluatedStage = evaluatedStage;
            ServerTimeUtc = serverTimeUtc;
            RemainingToPuSec = remainingToPuSec;
            RemainingToDelSec = remainingToDelSec;
            AdditionalFixedPrice = additionalFixedPrice;
        }

        public decimal TotalDeliveryPrice { get; set; }

        public decimal AdditionalFixedPrice { get; set; }

        public DateTime? EtaToPu { get; set; }

        public DateTime? EtaToDel { get; set; }

        public int OrderDistance { get; set; }

        public int DeadHeadDistance { get; set; }

        public int EvaluatedStage { get; set; }

        /// <summary>
        /// A DateTimeOffset keeps its offset, unlike the nullable DateTime ETAs, which carry only a
        /// Kind.
        /// </summary>
        public DateTimeOffset ServerTimeUtc { get; set; }
        public int? RemainingToPuSec { get; set; }
        public int? RemainingToDelSec { get; set; }
    }
}
