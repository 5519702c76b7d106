using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A product pinned to the favourites list of the register, in Priority order.
    /// </summary>
    public class FavoriteProduct : BaseEntity, INeedSync, ISyncable, IArticul
    {
        public int ProductId { get; set; }
        public Product Product { get; set; }
        public int Priority { get; set; }
        public bool IsDeleted { get; set; }
        public bool NeedSync { get; set; }
        public int ArticulId { get; set; }
    }
}
