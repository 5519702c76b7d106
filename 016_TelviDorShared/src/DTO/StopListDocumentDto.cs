/*
 * Summarizes a stop-list document with its creator, products and state, and derives a display list
 * and a cancel flag.
 */
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.Shared.DTO
{
    public class StopListDocumentDto
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public int WorkerId { get; set; }
        public string WorkerName { get; set; }

        public IEnumerable<string> Products { get; set; }
        /// <summary>
        /// Computed on each read; string.Join throws if Products is null, so Products must be set
        /// first.
        /// </summary>
        public string ProductsList => string.Join(", ", Products);

        public bool HasProducts { get; set; }

        public bool HasModifiers { get; set; }
        public ReadyProductDocumentState State { get; set; }
        /// <summary>
        /// True for every state except Canceled.
        /// </summary>
        public bool CanCancel => State != ReadyProductDocumentState.Canceled;
    }
}
