/*
 * Lists a combo product with its inner products; each inner product has a decimal count, so
 * fractional quantities fit.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class ComboProductWithItemsDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public IEnumerable<ComboInnerProductDto> InnerProducts { get; set; }
    }

    public class ComboInnerProductDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public decimal Count { get; set; }
    }
}
