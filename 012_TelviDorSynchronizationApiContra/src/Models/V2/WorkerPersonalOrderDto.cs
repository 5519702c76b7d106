/*
 * Records a worker's personal order with its time, total, cancel flag and items. Total is stored
 * as given rather than summed from Items, which is null unless set. Url is "workerPersonalOrder".
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class WorkerPersonalOrderDto : IDto
    {
        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public decimal Total { get; set; }

        public int WorkerId { get; set; }

        public bool IsCanceled { get; set; }

        public IEnumerable<WorkerPersonalOrderItemDto> Items { get; set; }

        public string Url
        {
            get
            {
                return "workerPersonalOrder";
            }
        }
    }
}
