/*
 * Describes an order waiting at a table: its creation time, hall and table titles, total, external
 * name, order and table ids, and whether the table is deleted.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class AwatingTableDto
    {
        public DateTime CreatedAt { get; set; }

        public string Hall { get; set; }

        public string Table { get; set; }

        public decimal Total { get; set; }

        public string ExternalName { get; set; }

        public int OrderId { get; set; }

        public int TableId { get; set; }

        public bool IsTableDeleted { get; set; }
    }
}
