/*
 * Delivery evaluation result: total and fixed extra prices, two optional ETAs, two integer
 * distances and an evaluated stage code.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.Yumio;

public class YumioEvalResponse
{
    public decimal TotalDeliveryPrice {get; set; }
    public decimal AdditionalFixedPrice { get; set; }
    public DateTime? EtaToPu { get; set; }
    public DateTime? EtaToDel { get; set; }
    public int OrderDistance { get; set; }
    public int DeadHeadDistance { get; set; }
    public int EvaluatedStage { get; set; }
}
