// TelviDor.WPF/Models/Enumerations/QrScanningOperationStatus.cs
namespace TelviDor.WPF.Models.Enumerations
{
    /// <summary>
    /// Status of a QR scanning operation: none, pending, success or error.
    /// </summary>
    public enum QrScanningOperationStatus
    {
        None,
        Pending,
        Success,
        Error
    }
}
