/*
 * Worker credential contract: an id, read-only boolean flags for specific order, table, payment
 * and service actions, and HasPermission for checking a permission given by its string name.
 */
namespace TelviDor.WPF.Models
{
    public interface ICredential
    {
        int Id { get; }

        bool CanPrintOrder { get; }
        bool CanCancelOrder { get; }
        bool CanCompleteOrder { get; }

        bool CanSwapTable { get; }

        bool CanEditOrderOpenedNotMyself { get; }
        bool CanMakeAsReadyOrder { get; }
        bool CanPrintOrCancelOrCompleteSomeoneOrder { get; }
        bool CanCancelQuavonoPayment { get; }
        bool CanCancelOrRestoreService { get; }
        bool CanModifyOrderBeingOrderLocked { get; }

        bool HasPermission(string permission);
    }
}
