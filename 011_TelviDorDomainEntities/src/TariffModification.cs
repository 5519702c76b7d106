/*
 * Named price entry belonging to one tariff through TariffId. It carries a required flag, a
 * deleted flag and sync data, and its Price is stored as decimal(16, 5).
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class TariffModification : BaseEntity, IArticul, INeedSync, ISyncable
    {
        public string Title { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }
        public bool IsRequired { get; set; }
        public bool IsDeleted { get; set; }
        public int ArticulId { get; set; }
        public bool NeedSync { get; set; }

        public int TariffId { get; set; }
        public Tariff Tariff { get; set; }
    }
}
