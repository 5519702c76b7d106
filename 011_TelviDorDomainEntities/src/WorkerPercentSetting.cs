/*
 * Worker percentage setting: minimum order count and values, a percentage, a premium and an active
 * flag. Its WorkerPercentSettingItem rows give a raised percentage per order type.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class WorkerPercentSetting : BaseEntity
    {
        public int MinimumOrdersCount { get; set; }

        [Column(TypeName = "decimal(16, 5)")] public decimal OrderValue { get; set; }

        /// <summary>
        /// PercentageOrders is a double, unlike the decimal(16, 5) amounts around it.
        /// </summary>
        public double PercentageOrders { get; set; }

        [Column(TypeName = "decimal(16, 5)")] public decimal MinimumOrderValue { get; set; }

        [Column(TypeName = "decimal(16, 5)")] public decimal Premium { get; set; }

        public bool IsActive { get; set; }

        #region Collections

        public ICollection<WorkerPercentSettingItem> WorkerPercentSettingItems { get; set; }

        #endregion
    }
}
