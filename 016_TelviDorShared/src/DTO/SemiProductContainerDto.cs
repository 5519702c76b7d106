/*
 * Semi-product creation container between warehouses, with its creations and removed ids.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class SemiProductContainerDto
    {
        public int Id { get; set; }

        public bool Accept { get; set; }

        public DateTime AcceptedDate { get; set; }

        public int FromWarehouseId { get; set; }

        public int ToWarehouseId { get; set; }

        public string WarehouseTitle { get; set; }

        public ICollection<SemiProductCreationDto> SemiProductCreations { get; set; }

        public int ArticulId { get; set; }

        /// <summary>
        /// Ids of creations to remove, sent apart from SemiProductCreations.
        /// </summary>
        public IEnumerable<int> RemovedSemiProductsIdList { get; set; }
    }
}
