/*
 * A stock movement from one warehouse to another, with its line items. The accepted and canceled
 * times and worker ids are nullable, and each worker id has a matching name string.
 */
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class MovementDto
    {
        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? AcceptedAt { get; set; }

        public DateTime? CanceledAt { get; set; }

        public int? AcceptedWorkerId { get; set; }

        public int? CanceledWorkerId { get; set; }

        public int FromWarehouseId { get; set; }

        public int ToWarehouseId { get; set; }

        public string AcceptedByWorker { get; set; }

        public string CanceledByWorker { get; set; }

        public string Comment { get; set; }

        public IEnumerable<MovementItemDto> Items { get; set; }
    }
}
