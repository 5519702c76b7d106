/*
 * Request to split joined tables: the order, the table and the ids of the tables to separate.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class SeparateUnionedTableDto
    {
        public int OrderId { get; set; }
        public int TableId { get; set; }
        public IEnumerable<int> TablesIdShouldSeparate { get; set; }
    }
}
