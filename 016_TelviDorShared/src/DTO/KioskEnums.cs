/*
 * Kiosk enums are numbered from zero, so their defaults are Standard and NotFound.
 */
namespace TelviDor.Shared.DTO
{
    public enum KioskModifierGroupType
    {
        Standard,
        Combo,
        Addon
    }

    public enum KioskPaymentStatus
    {
        NotFound,
        Pending,
        Paid,
        NotPaid,
        Canceled
    }
}
