/*
 * Named tariff with a price stored as decimal(16, 5), deleted and sync flags, and its
 * TariffModification rows, each pointing back through TariffId.
 */
using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class Tariff : BaseEntity, INeedSync, ISyncable, IArticul
    {
        public string Title { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }

        public bool NeedSync { get; set; }
        public int ArticulId { get; set; }
        public bool IsDeleted { get; set; }

        public ICollection<TariffModification> TariffModifications { get; set; }
    }
}
