using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    /// Order line as it is handed to the fiscal module.
    /// </summary>
    public interface IPosition
    {
        int ProductId { get; }
        decimal Price { get; }
        decimal Count { get; }
        string[] Labels { get; }
        string ProductTitle { get; }
        string Icps { get; }
        string BarCode { get; }
        string PackageCode { get; }
        bool UseLabel { get; }
        bool CanBeDiscounted { get; }
        OwnerType OwnerType { get; }
    }
}
