/*
 * Display row for a movement between two warehouses, with its status, comment, total and its
 * created, accepted and canceled times.
 */
using System;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.Models
{
    public class MovementDisplay
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// AcceptedAt and CanceledAt are nullable and hold null when that event is not recorded.
        /// CreatedAt always holds a value.
        /// </summary>
        public DateTime? AcceptedAt { get; set; }
        public DateTime? CanceledAt { get; set; }
        public MovementStatus Status { get; set; }
        public string Comment { get; set; }
        public string FromWarehouse { get; set; }
        public string ToWarehouse { get; set; }
        public decimal Total { get; set; }
    }
}
