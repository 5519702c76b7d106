/*
 * Links the older per-flag permission model on Worker to named permissions. Mapper pairs a
 * predicate over a Worker with the name that predicate grants, so a caller can turn a worker's
 * Can* flags into a list of names by keeping the names whose predicate returns true. All returns
 * every known name. Both lists keep the same order, and All ends with CanChangeClosedOrderPayment,
 * the one name that no Mapper entry produces.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Enums;

namespace TelviDor.Shared.Services
{
    /// <summary>
    /// Named worker permissions, and how the older Can* flags of a worker map onto them.
    /// </summary>
    public static class Permissions
    {
        /// <summary>
        /// The field is readonly and typed as a read-only list, so callers cannot swap it or add
        /// entries through it. For example, a worker with only CanPrintOrder and CanSetDiscount set
        /// maps to the names CanPrint and CanSetDiscount.
        /// </summary>
        public static readonly IReadOnlyList<(Func<Worker, bool> mapper, string permissionName)> Mapper = new List<(Func<Worker, bool>, string)>
        {
            (w => w.CanPrintOrder, WorkerPermissionNames.CanPrint),
            (w => w.CanCancelOrder, WorkerPermissionNames.CanCancel),
            (w => w.CanCompleteOrder, WorkerPermissionNames.CanComplete),
            (w => w.CanSwapTable, WorkerPermissionNames.CanSwapTable),
            (w => w.CanEditOrderOpenedNotMyself, WorkerPermissionNames.CanEditOrderOpenedNotMyself),
            (w => w.CanPrintOrCancelOrCompleteSomeoneOrder, WorkerPermissionNames.CanPrintOrCancelOrCompleteSomeoneOrder),
            (w => w.CanModifyOrderBeignOrderLocked, WorkerPermissionNames.CanModifyOrderBeignOrderLocked),
            (w => w.CanRestoreOrder, WorkerPermissionNames.CanRestoreOrder),
            (w => w.CanSetDiscount, WorkerPermissionNames.CanSetDiscount),
            (w => w.CanOperateWithPreOrder, WorkerPermissionNames.CanOperateWithPreOrder),
            (w => w.CanMoveOrderItemsToAnotherOrder, WorkerPermissionNames.CanMoveOrderItemsToAnotherOrder),
            (w => w.CanSplitOrderBetweenGuests, WorkerPermissionNames.CanSplitOrderBetweenGuests),
            (w => w.CanUnionOrders, WorkerPermissionNames.CanUnionOrders),
            (w => w.CanSeperateOrders, WorkerPermissionNames.CanSeperateOrders),
            (w => w.CanCancelQuavonoPayment, WorkerPermissionNames.CanCancelQuavonoPayment),
        };

        /// <summary>
        /// Each call allocates a new array, so a caller that changes the result through a cast
        /// cannot affect later calls.
        /// </summary>
        public static IEnumerable<string> All() => new[]
        {
            WorkerPermissionNames.CanPrint,
            WorkerPermissionNames.CanCancel,
            WorkerPermissionNames.CanComplete,
            WorkerPermissionNames.CanSwapTable,
            WorkerPermissionNames.CanEditOrderOpenedNotMyself,
            WorkerPermissionNames.CanPrintOrCancelOrCompleteSomeoneOrder,
            WorkerPermissionNames.CanModifyOrderBeignOrderLocked,
            WorkerPermissionNames.CanRestoreOrder,
            WorkerPermissionNames.CanSetDiscount,
            WorkerPermissionNames.CanOperateWithPreOrder,
            WorkerPermissionNames.CanMoveOrderItemsToAnotherOrder,
            WorkerPermissionNames.CanSplitOrderBetweenGuests,
            WorkerPermissionNames.CanUnionOrders,
            WorkerPermissionNames.CanSeperateOrders,
            WorkerPermissionNames.CanCancelQuavonoPayment,
            WorkerPermissionNames.CanChangeClosedOrderPayment,
        };
    }
}
