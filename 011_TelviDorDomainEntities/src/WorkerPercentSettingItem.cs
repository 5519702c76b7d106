/*
 * Line of a WorkerPercentSetting, found through WorkerPercentSettingId, giving an increased
 * percentage for one OrderType.
 */
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class WorkerPercentSettingItem : BaseEntity
    {
        [Column(TypeName = "decimal(16, 5)")] public decimal IncreasedPercentage { get; set; }

        public int WorkerPercentSettingId { get; set; }

        public OrderType OrderType { get; set; }
    }
}
