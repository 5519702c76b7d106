/*
 * String names of order permissions, each made of the prefix "Order." followed by the constant's
 * name.
 */
namespace TelviDor.Shared.Enums
{
    /// <summary>
    /// Names stored in WorkerPermission.Name and checked by Worker.HasPermission.
    /// </summary>
    public static class WorkerPermissionNames
    {
        /// <summary>
        /// These values are stored, so editing one detaches it from permissions already saved.
        /// Because they are const fields, the values are also copied into any assembly compiled
        /// against them.
        /// </summary>
        public const string CanPrint = "Order.CanPrint";
        public const string CanCancel = "Order.CanCancel";
        public const string CanComplete = "Order.CanComplete";
        public const string CanSwapTable = "Order.CanSwapTable";
        public const string CanEditOrderOpenedNotMyself = "Order.CanEditOrderOpenedNotMyself";
        public const string CanPrintOrCancelOrCompleteSomeoneOrder = "Order.CanPrintOrCancelOrCompleteSomeoneOrder";
        public const string CanModifyOrderBeignOrderLocked = "Order.CanModifyOrderBeignOrderLocked";
        public const string CanRestoreOrder = "Order.CanRestoreOrder";
        public const string CanSetDiscount = "Order.CanSetDiscount";
        public const string CanOperateWithPreOrder = "Order.CanOperateWithPreOrder";
        public const string CanMoveOrderItemsToAnotherOrder = "Order.CanMoveOrderItemsToAnotherOrder";
        public const string CanSplitOrderBetweenGuests = "Order.CanSplitOrderBetweenGuests";
        public const string CanUnionOrders = "Order.CanUnionOrders";
        public const string CanSeperateOrders = "Order.CanSeperateOrders";
        public const string CanCancelQuavonoPayment = "Order.CanCancelQuavonoPayment";
        public const string CanChangeClosedOrderPayment = "Order.CanChangeClosedOrderPayment";
    }
}
