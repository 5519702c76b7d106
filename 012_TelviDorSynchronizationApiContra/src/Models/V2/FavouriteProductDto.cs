/*
 * Marks a product as a favourite with a Priority value. It refers to the product by int ProductId
 * and by an optional SyncId, plus an ArticulId and a soft-delete flag.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class FavouriteProductDto : IDto
    {
        public int Priority { get; set; }
        public int Id { get; set; }
        public Guid? ProductSyncId { get; set; }
        public int ProductId { get; set; }
        public int ArticulId { get; set; }
        public bool IsDeleted { get; set; }
        
        public string Url => "favouriteProduct";
    }
}
