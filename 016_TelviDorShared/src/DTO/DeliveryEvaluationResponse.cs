/*
 * Carries a delivery evaluation result: total and additional fixed prices, optional EtaToPu and
 * EtaToDel times, order and dead-head distances as whole numbers, an evaluated stage, the server's
 * current time and optional remaining seconds for each leg.
 */
using System;
namespace TelviDor.Shared.DTO
{
    public class DeliveryEvaluationResponse
    {
        /// <summary>
        /// Lets the object be created empty and filled later through its setters, beside the
        /// constructor that fills every field.
        /// </summary>
        public DeliveryEvaluationResponse()
        {

        }

        public DeliveryEvaluationResponse(
            decimal totalDeliveryPrice,
            decimal additionalFixedPrice,
            DateTime? etaToPu,
            DateTime? etaToDel,
            int orderDistance,
            int deadHeadDistance,
            int evaluatedStage,
            DateTimeOffset serverNow,
            int? remainingToPuSec,
            int? remainingToDelSec)
        {
            TotalDeliveryPrice = totalDeliveryPrice;
            AdditionalFixedPrice = additionalFixedPrice;
            EtaToPu = etaToPu;
            EtaToDel = etaToDel;
            OrderDistance = orderDistance;
            DeadHeadDistance = deadHeadDistance;
            EvaluatedStage = evaluatedStage;
            ServerNow = serverNow;
            RemainingToPuSec = remainingToPuSec;
            RemainingToDelSec = remainingToDelSec;
        }

        public decimal TotalDeliveryPrice { get; set; }
        public decimal AdditionalFixedPrice { get; set; }
        public DateTime? EtaToPu { get; set; }
        public DateTime? EtaToDel { get; set; }
        public int OrderDistance { get; set; }
        public int DeadHeadDistance { get; set; }
        public int EvaluatedStage { get; set; }
        /// <summary>
        /// ServerNow is a DateTimeOffset and keeps its offset, while the two ETAs are plain
        /// DateTime values with none, so comparing them needs a known common time zone.
        /// </summary>
        public DateTimeOffset ServerNow { get; set; }
        /// <summary>
        /// Remaining times are whole seconds and nullable, so null is distinct from 0.
        /// </summary>
        public int? RemainingToPuSec { get; set; }
        public int? RemainingToDelSec { get; set; }
	}
}
