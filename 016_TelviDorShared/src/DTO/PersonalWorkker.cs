/*
 * Shapes a worker personal order read back as one object. The order header carries totals,
 * discount, comment and WorkerArticulId and holds its item lines. Each line embeds the full
 * ProductResponse for its product.
 */
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{

    public class PersonalWorkerOrderAsObjectDto
    {
        public int Id { get; set; }
        public decimal Total { get; set; }
        public DateTime Created { get; set; }
        public string Comment { get; set; }
        public string OrderNumber { get; set; }
        public decimal TotalDiscount { get; set; }
        public int WorkerArticulId { get; set; }
        public IEnumerable<PersonalWorkerOrderItemsAsObjectDto> Items { get; set; }
    }

    public class PersonalWorkerOrderItemsAsObjectDto
    {
        public int Id { get; set; }
        /// <summary>
        /// Links a line to its parent order's Id. The creation-side item type names the same link
        /// PersonalWorkerOrderId instead.
        /// </summary>
        public int WorkerPersonalOrderId { get; set; }
        public int ProductId { get; set; }
        public decimal Price { get; set; }
        public decimal Count { get; set; }
        public decimal Total { get; set; }
        public int GroupNumber { get; set; }
        public int? WorkerId { get; set; }
        public DateTime Created { get; set; }
        public ProductResponse Product { get; set; }
    }
}
