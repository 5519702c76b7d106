/*
 * A stock row for one ready product with its category; Count is a decimal, so fractional stock
 * fits, and IsActive is a separate flag.
 */
using System;

namespace TelviDor.Shared.DTO.Warehouse
{
    /// <summary>
    /// Stock of one ready product.
    /// </summary>
    public class ReadyProductWarehouseDto
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public string ProductTitle { get; set; }
        public int CategoryId { get; set; }
        public string CategoryTitle { get; set; }
        public decimal Count { get; set; }
        public DateTime LastUpdated { get; set; }
        public bool IsActive { get; set; }
    }
}
