/*
 * Describes a staff member: contact and identification data, many independent boolean flags for
 * allowed actions, and a separate collection of string-named permissions. HasPermission,
 * SetPermission and RemovePermission read and edit only that collection and treat a missing
 * collection as empty. Clone gives a shallow copy that shares the original's collections and
 * related objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class Worker : BaseEntity, IArticul, INeedSync, ISyncable, ICloneable
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string SwipeCardCode { get; set; }
        public int Percent { get; set; }
        public string PhoneNumber { get; set; }
        public int ArticulId { get; set; }
        public Guid? SyncId { get; set; }
        public string ImagePath { get; set; }
        public bool IsDeleted { get; set; }
        public string ImageHash { get; set; }

        public Courier Courier { get; set; }

        /// <summary>
        /// Each flag here is a plain settable property with no logic in this class, and none of
        /// them is tied to the Permissions collection below.
        /// </summary>
        public bool CanCloseShift { get; set; }
        public bool CanOpenShift { get; set; }
        public bool CanMakeAsReadyOrder { get; set; }
        public bool CanRemoveOrderItem { get; set; }
        public bool CanUpdateClosedIncome { get; set; }
        public bool CanPrintOrder { get; set; }
        public bool CanCancelOrder { get; set; }
        public bool CanCompleteOrder { get; set; }
        public bool CanSwapTable { get; set; }
        public bool CanEditOrderOpenedNotMyself { get; set; }
        public bool CanPrintOrCancelOrCompleteSomeoneOrder { get; set; }
        public bool CanMakeOnTheWay { get; set; }
        public bool CanChangeServicePercentage { get; set; }
        public bool CanSeeReport { get; set; }
        public bool CanModifyPayedDebt { get; set; }
        public bool CanSetTax { get; set; }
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

        public bool NeedSync { get; set; }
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

        /// <summary>
        /// Holds permissions matched by exact name. A null collection is never created here, so all
        /// three permission methods do nothing or report false when it is null.
        /// </summary>
        public ICollection<WorkerPermission> Permissions { get; set; }
        public WorkerType WorkerType { get; set; }
        public ICollection<Shift> CreatedShifts { get; set; }
        public ICollection<Shift> ClosedShifts { get; set; }
        public ICollection<WorkerShift> CreatedWorkerShifts { get; set; }
        public ICollection<WorkerShift> ClosedWorkerShifts { get; set; }
        public ICollection<Order> CourierOrders { get; set; }

        /// <summary>
        /// MemberwiseClone copies only top-level values. The clone shares Permissions, Courier,
        /// WorkerType and the shift and order collections with the original, so changing
        /// permissions on one changes them on the other.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// The string comparison is ordinal and case-sensitive, so "Admin" does not match "admin".
        /// A null collection gives false.
        /// </summary>
        public bool HasPermission(string permission)
        {
            return Permissions?.Any(p => p.Name == permission) ?? false;
        }

        /// <summary>
        /// Adds an entry only if no entry with that exact name exists, which keeps names unique
        /// when permissions are added only through this method. The new entry has only its Name
        /// set.
        /// </summary>
        public void SetPermission(string permission)
        {
            var permissionEntity = Permissions?.FirstOrDefault(p => p.Name == permission);
            if (permissionEntity == null)
            {
                Permissions?.Add(new WorkerPermission { Name = permission });
            }
        }

        /// <summary>
        /// Removes the first entry with a matching name, so a name added twice by other means
        /// leaves one copy behind. A missing name or a null collection leaves things unchanged.
        /// </summary>
        public void RemovePermission(string permission)
        {
            var permissionEntity = Permissions?.FirstOrDefault(p => p.Name == permission);
            if (permissionEntity != null)
            {
                Permissions?.Remove(permissionEntity);
            }
        }
    }
}
