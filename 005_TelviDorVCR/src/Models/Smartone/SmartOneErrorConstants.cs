/*
 * Groups integer error codes as named constants, so callers can compare returned codes by name.
 */
namespace TelviDor.VCR.Models.Smartone
{
    public static class SmartOneErrorConstants
    {
        public const int ShiftClosed = 6;
        public const int UnableCloseShift_Widthraw = 27;
        public const int UnableCloseShift_ThisShiftHasNoDocument = 26;
    }
}
