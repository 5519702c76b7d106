/*
 * Describes one worker's shift: times and workers for its opening and closing, cash at the start
 * and end, card, cash and cashless totals, a difference with its type code, SyncId and IsMigrated.
 * ClosedAt, WorkerClosedId and SyncId are nullable. WorkerShiftOverallData nests the detailed
 * summary and is null unless set. Url is "workerShift".
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class WorkerShiftDto : IDto
    {
        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? ClosedAt { get; set; }

        public int WorkerId { get; set; }

        public int? WorkerClosedId { get; set; }

        public decimal CashAtTheBeginning { get; set; }

        public decimal CashAtTheEnd { get; set; }

        public decimal TotalCard { get; set; }

        public decimal TotalCash { get; set; }

        public decimal TotalCashless { get; set; }

        public decimal Difference { get; set; }

        public int DifferenceType { get; set; }

        public Guid? SyncId { get; set; }

        public bool IsMigrated { get; set; }

        public WorkerShiftOverallDataDto WorkerShiftOverallData { get; set; }

        public string Url 
        { 
            get
            {
                return "workerShift";
            }
        }
    }
}
