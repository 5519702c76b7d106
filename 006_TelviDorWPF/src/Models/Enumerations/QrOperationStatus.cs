/*
 * Waiting, Pending, Success and Error states of a QR operation; Waiting is the default value.
 */
namespace TelviDor.WPF.Models.Enumerations
{
    public enum QrOperationStatus
    {
        Waiting,
        Pending,
        Success,
        Error,
    }
}
