/*
 * Stock movement between two warehouses: accept and cancel dates and workers, status, comment,
 * items and permission flags.
 */
using TelviDor.Domain.Enumerations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class WebMovementDto
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// The accept and cancel fields are nullable, so they can stay empty.
        /// </summary>
        public DateTime? AcceptedAt { get; set; }
        public DateTime? CanceledAt { get; set; }
        public int? AcceptedWorkerId { get; set; }
        public int? CanceledWorkerId { get; set; }
        public WarehouseDataDto FromWarehouse { get; set; }
        public WarehouseDataDto ToWarehouse { get; set; }
        public string AcceptedByWorker { get; set; }
        public string CanceledByWorker { get; set; }
        public MovementStatus Status { get; set; }
        /// <summary>
        /// Written and read under the JSON name fromWarehouseComment, so renaming the property does
        /// not change the wire format.
        /// </summary>
        [JsonProperty("fromWarehouseComment")]
        public string Comment { get; set; }
        public int WorkerId { get; set; }
        public IEnumerable<WebMovementItemDto> Items { get; set; }
        /// <summary>
        /// CanAccept and CanCancel are stored flags, not computed from Status.
        /// </summary>
        public bool CanAccept { get; set; }
        public bool CanCancel { get; set; }
        public bool ToWarehouseLocal { get; set; }
    }
}
