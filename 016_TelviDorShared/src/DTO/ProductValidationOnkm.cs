/*
 * Pairs a product id and a decimal quantity with a sequence of mark strings.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class ProductValidationOnkm
    {
        public decimal Qty { get; set; }
        public int ProductId { get; set; }
        public IEnumerable<string> Marks { get; set; }
    }
}
