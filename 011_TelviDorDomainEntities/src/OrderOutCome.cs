/*
 * Stock consumption record with its OrderOutComeItem lines, an entity value and a sync flag,
 * linked to an order or a worker personal order.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class OrderOutCome : BaseEntity, INeedSync, IStoreRemove
    {
        public DateTime Created { get; set; }
        public Order Order { get; set; }
        /// <summary>
        /// Both OrderId and WorkerPersonalOrderId are nullable, and nothing in this class requires
        /// that exactly one of them is set.
        /// </summary>
        public int? OrderId { get; set; }

        public int? WorkerPersonalOrderId { get; set; }
        public WorkerPersonalOrder WorkerPersonalOrder { get; set; }

        public bool NeedSync { get; set; }
        public OrderOutcomeEntity Entity { get; set; }

        public ICollection<OrderOutComeItem> OrderOutComeItems { get; set; }
    }
}
