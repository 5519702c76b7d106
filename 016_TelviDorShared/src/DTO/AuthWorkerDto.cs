/*
 * Describes an authenticated worker: identity, code, worker type, phone number and image path, a
 * list of permission strings, an integer percent, and a long set of boolean flags. Each flag
 * covers one action, from shift and order handling through service, stop list, take-away, SMS and
 * label work.
 */
using TelviDor.Domain.Entities;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class AuthWorkerDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public WorkerType WorkerType { get; set; }
        /// <summary>
        /// Permission names are held as free strings beside the boolean flags below, and nothing in
        /// this class keeps the two in step.
        /// </summary>
        public IEnumerable<string> Permissions { get; set; }
        /// <summary>
        /// An int, so a fractional percent cannot be stored.
        /// </summary>
        public int Percent { get; set; }
        public string PhoneNumber { get; set; } // Nullable
        public string ImagePath { get; set; }

        /// <summary>
        /// A bool defaults to false, so any flag left unset when the object is built reads as not
        /// allowed.
        /// </summary>
        public bool CanCloseShift { get; set; }
        public bool CanOpenShift { get; set; }
        public bool CanMakeAsReadyOrder { get; set; }
        public bool CanRemoveOrderItem { get; set; }
        public bool CanPrintOrder { get; set; }
        public bool CanCancelOrder { get; set; }
        public bool CanCompleteOrder { get; set; }
        public bool CanSwapTable { get; set; }
        public bool CanEditOrderOpenedNotMyself { get; set; }
        public bool CanPrintOrCancelOrCompleteSomeoneOrder { get; set; }
        public bool CanChangeServicePercentage { get; set; }
        public bool CanSeeReport { get; set; }
        public bool CanModifyPayedDebt { get; set; }
        public bool CanCreateOrderWithDebt { get; set; }
        public bool CanModifyOrderBeignOrderLocked { get; set; }
        public bool CanSeeSetting { get; set; }
        public bool HaveAccessToWorkers { get; set; }
        public bool HaveAccessToOrderTypePercent { get; set; }
        public bool CanRestoreOrder { get; set; }
        public bool CanSetDiscount { get; set; }
        public bool CanOperateWithQuavono { get; set; }
        public bool CanOperateWithPreOrder { get; set; }
        public bool CanSplitOrderItems { get; set; }
        public bool CanMoveOrderItemsToAnotherOrder { get; set; }
        public bool CanSplitOrderBetweenGuests { get; set; }
        public bool CanUnionOrders { get; set; }
        public bool CanSeperateOrders { get; set; }
        public bool CanOperateWithPrepayments { get; set; }
        public bool CanCloseOrOpenZReport { get; set; }
        /// <summary>
        /// TransactionsAccess and ControlGuestCount have no Can prefix, but they are plain flags
        /// like the rest.
        /// </summary>
        public bool TransactionsAccess { get; set; }
        public bool CanViewShiftData { get; set; }
        public bool ControlGuestCount { get; set; }
        public bool CanChangeMenu { get; set; }
        public bool CanStopService { get; set; }
        public bool CanStartService { get; set; }
        public bool CanSetService { get; set; }
        public bool CanCancelOrRestoreService { get; set; }
        public bool HasOperationCommandsAccess { get; set; }
        public bool CanCloseApplication { get; set; }
        public bool CanChangeWaiter { get; set; }
        public bool CanCancelQuavonoPayment { get; set; }
        public bool CanWorkWithStopList { get; set; }
        public bool CanAccessTakeAway { get; set; }
        public bool CanWorkerWithReturnOrder { get; set; }
        public bool CanWorkerWithTakeAwayInTable { get; set; }
        public bool CanChangeClosedOrderPayment { get; set; }
        public bool CanSendSms { get; set; }
        public bool CanMangeProductLabel { get; set; }
    }
}
