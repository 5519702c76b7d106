/*
 * CreateStopListDocumentDto holds a document's state, its creation time and a list of items, each
 * a product id with a quantity.
 */
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace TelviDor.Shared.DTO
{
    public class CreateStopListDocumentDto
    {
        public ReadyProductDocumentState State { get; set; }
        public DateTime CreatedAt { get; set; }
        public List<CreateReadyProductDocumentItemDto> Items { get; set; }
    }

    public class CreateReadyProductDocumentItemDto
    {
        public int ProductId { get; set; }
        /// <summary>
        /// A decimal, so fractional quantities are allowed.
        /// </summary>
        public decimal Quantity { get; set; }
    }
}
