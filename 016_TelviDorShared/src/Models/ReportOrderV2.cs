/*
 * Report row for one order. It holds ids and names of workers, the table and hall, times, status
 * flags, menu and discount data, customer and external-order details, and the payments made. Three
 * values are computed on read: CanChangePaymentMethod from the worker's permission and the order's
 * state, and IsExternalOrder and ExternalDisplayName from the external type and name. Payments are
 * exposed twice: typed as ReportOrderPaymentType for direct users, and as IPaymentMethodData
 * through the explicit IPaymentMethodCollection member, which returns the same sequence.
 */
using System.Collections.Generic;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.Models
{
    public class ReportOrderV2 : IPaymentMethodCollection
    {
        public int OrderId { get; set; }
        public decimal Total { get; set; }
        public decimal LoyaltyDiscount { get; set; }

        public string OrderNumber { get; set; }

        public string WorkerCreatedName { get; set; }
        public string WorkerClosedName { get; set; }
        public string TableTitle { get; set; }

        public int? WorkerCreatedId { get; set; }
        public int? WorkerClosedId { get; set; }
        public int? TableId { get; set; }
        public int? HallId { get; set; }

        public int? WorkerShiftId { get; set; }
        /// <summary>
        /// A second shift id kept beside WorkerShiftId; nothing in this class relates the two.
        /// </summary>
        public int? OldShiftId { get; set; }


        public int? WaiterId { get; set; }

        public int GuestCount { get; set; }
        public OrderType OrderType { get; set; }
        public System.DateTime CreatedAt { get; set; }
        /// <summary>
        /// Not nullable; CanChangePaymentMethod reads DateTime.MinValue here as an order with no
        /// close time.
        /// </summary>
        public System.DateTime ClosedAt { get; set; }
        public bool IsCanceled { get; set; }
        public bool IsExternalNotWaitingState { get; set; }
        public bool IsWaitingToPay { get; set; }

        public bool IsDebt { get; set; }
        public bool IsDebtPayed { get; set; }
        public bool IsFiskal { get; set; }
        public bool IsClosed { get; set; }

        public bool UsedOtherMenu { get; set; }
        public bool HasDiscount { get; set; }
        public bool HasBonus { get; set; }
        public string OtherMenuName { get; set; }

        public string WaiterName { get; set; }

        public bool CanReturn { get; set; }

        public bool CanWorkerChangePaymentMethod { get; set; }

        /// <summary>
        /// True only when the worker has permission, the order has a close time, and the order is
        /// neither fiscal nor a debt. For example, a closed fiscal order gives false even when the
        /// worker has permission.
        /// </summary>
        public bool CanChangePaymentMethod => CanWorkerChangePaymentMethod
                                              && ClosedAt != System.DateTime.MinValue
                                              && !IsFiskal
                                              && !IsDebt;

        public int? ProductGroupId { get; set; }

        public decimal TotalDiscount { get; set; }

        public IEnumerable<ReportOrderPaymentType> Payments { get; set; }

        /// <summary>
        /// Explicit implementation that returns the Payments sequence itself, through IEnumerable
        /// covariance. It is null whenever Payments is null.
        /// </summary>
        IEnumerable<IPaymentMethodData> IPaymentMethodCollection.Payments => Payments;

        public ExternalOrderType ExternalOrderType { get; set; }
        public string ExternalName { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public string CustomerAddress { get; set; }

        /// <summary>
        /// Only Glovo and Qids count as external; every other ExternalOrderType value gives false.
        /// </summary>
        public bool IsExternalOrder => ExternalOrderType == ExternalOrderType.Glovo ||
                                       ExternalOrderType == ExternalOrderType.Qids;

        /// <summary>
        /// Falls back to the enum name when ExternalName is null, empty or whitespace. For example,
        /// "" with Glovo gives "Glovo".
        /// </summary>
        public string ExternalDisplayName => string.IsNullOrWhiteSpace(ExternalName)
            ? ExternalOrderType.ToString()
            : ExternalName;
    }
}
