/*
 * Describes a worker's shift with its id and its open and close times.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class ActiveShiftDto
    {
        /// <summary>
        /// ClosedAt left at DateTime.MinValue, the default of an unset DateTime, means open; any
        /// other value means closed.
        /// </summary>
        public bool IsClosed => ClosedAt != DateTime.MinValue;

        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime ClosedAt { get; set; }
        
        public int WorkerId { get; set; }
    }
}
