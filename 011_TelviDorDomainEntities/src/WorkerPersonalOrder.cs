using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// An order placed by a worker for themselves, with totals, a discount and open and close
    /// dates.
    /// </summary>
    public class WorkerPersonalOrder : BaseEntity, INeedSync, ISyncable
    {
        /// <summary>
        /// Общая сумма
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Total { get; set; }

        /// <summary>
        /// Официант, который обслуживал заказ
        /// </summary>
        public int? WorkerCreatedId { get; set; }

        /// <summary>
        /// Официант, который закрывал заказ
        /// </summary>
        public int? WorkerClosedId { get; set; }

        /// <summary>
        /// Комп ID официанта, добавившего заказ.
        /// </summary>
        public string CompId { get; set; }

        /// <summary>
        /// Дата создания
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// Дата закрытия
        /// </summary>
        public DateTime Closed { get; set; }

        /// <summary>
        /// Общая сумма скидки
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal TotalDiscount { get; set; }

        /// <summary>
        /// Скидка в процентах
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal DiscountPercent { get; set; }

        /// <summary>
        /// Комментарий
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Kept as a string, so any leading zeros or letters in the number survive.
        /// </summary>
        public string OrderNumber { get; set; }

        /// <summary>
        /// Заказ отменен
        /// </summary>
        public bool IsCanceled { get; set; }
        /// <summary>
        /// Not nullable, unlike the worker ID keys above, so it always holds a value.
        /// </summary>
        public int WorkerArticulId { get; set; }

        #region Collections

        /// <summary>
        /// The order total is stored on its own and is not computed from these items here.
        /// </summary>
        public ICollection<WorkerPersonalOrderItem> WorkerPersonalOrderItems { get; set; }

        #endregion

        public bool NeedSync { get; set; }
    }
}
