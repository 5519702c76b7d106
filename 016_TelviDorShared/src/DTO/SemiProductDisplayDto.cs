/*
 * List row for a semi-product creation. Edit and cancel flags follow from Status, and ingredient
 * names are joined for display.
 */
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.Shared.DTO
{
    public class SemiProductDisplayDto
    {
        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? AcceptedAt { get; set; }

        public SemiProductCreationStatus Status { get; set; }
        /// <summary>
        /// True only for Canceled.
        /// </summary>
        public bool IsCanceled => Status == SemiProductCreationStatus.Canceled;
        /// <summary>
        /// Only the New status allows editing; every other status gives false.
        /// </summary>
        public bool CanEdit => Status == SemiProductCreationStatus.New;

        public int WorkerId { get; set; }
        public string WorkerName { get; set; }
        public string WorkerCanceledName { get; set; }

        public int FromWarehouseId { get; set; }
        public string FromWarehouse { get; set; }

        public int ToWarehouseId { get; set; }
        public string ToWarehouse { get; set; }

        public decimal Total { get; set; }

        public IEnumerable<string> Ingredients { get; set; }

        /// <summary>
        /// ["salt","oil"] gives "salt,oil" with no space; null or empty gives "-".
        /// </summary>
        public string IngredientsTitle => Ingredients != null && Ingredients.Any() ?
            string.Join(",", Ingredients) : "-";
    }

}
