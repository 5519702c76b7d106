/*
 * Stop-list entry for a product or modifier: category, remaining quantity, active flag, and last
 * update time with a worker name and id.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class StopListProductDto
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public string Product { get; set; }
        public int CategoryId { get; set; }
        public string Category { get; set; }
        public decimal Remainder { get; set; }
        public bool IsActive { get; set; }
        public DateTime LastUpdatedAt { get; set; }
        public string WorkerName { get; set; }
        public int WorkerId { get; set; }
        public bool IsModifier { get; set; }
    }
}
