/*
 * Stop-list document with creation and cancel details, state and product quantity lines.
 */
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class StopListDocumentDetailDto
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// Nullable, so a document can carry no cancel time.
        /// </summary>
        public DateTime? CanceledAt { get; set; }
        public string WorkerCanceledName { get; set; }
        public int WorkerId { get; set; }
        public string WorkerName { get; set; }
        public ReadyProductDocumentState State { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null unless set.
        /// </summary>
        public IEnumerable<StopListDocumentItemDetailtDto> Items { get; set; }
    }

    /// <summary>
    /// One product line: product id, product name and quantity.
    /// </summary>
    public class StopListDocumentItemDetailtDto
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public string Product { get; set; }
        public decimal Quantity { get; set; }
    }
}
