/*
 * Lists a worker personal order by id, order number and total, together with its creation time.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class PersonalWorkerOrderDto
    {
        public int Id { get; set; }
        public decimal Total { get; set; }
        public string OrderNumber { get; set; }
        /// <summary>
        /// Дата/время создания зоказ
        /// </summary>
        public DateTime Created { get; set; }
    }
}
