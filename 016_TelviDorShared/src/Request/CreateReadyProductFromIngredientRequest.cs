/*
 * Pairs a worker id with the ready-product warehouse entries to create.
 */
using System.Collections.Generic;
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Request
{
    public class CreateReadyProductFromIngredientRequest
    {
        public int WorkerId { get; set; }
        public IEnumerable<ReadyProductWarehouse> ReadyProductWarehouses { get; set; }
    }
}
