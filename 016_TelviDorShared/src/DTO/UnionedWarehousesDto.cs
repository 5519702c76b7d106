/*
 * One item's stock row in a unioned warehouse listing, with remainders, self price, a low-stock
 * flag, and the warehouse's type and title.
 */
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Extensions;

namespace TelviDor.Shared.DTO;

public class UnionedWarehousesDto
{
    public int Id { get; set; }
    public string Title { get; set; }
    public int ItemId { get; set; }
    public decimal SelfPrice { get; set; }
    public decimal Remainder { get; set; }
    public decimal RemainderGross { get; set; }
    public bool LowStock { get; set; }
    public DateTime LastUpdatedAt { get; set; }
    public WarehouseType WarehouseType { get; set; }
    /// <summary>
    /// Computed on each read from WarehouseType through the GetDisplayName extension.
    /// </summary>
    public string WarehouseTypeTitle => WarehouseType.GetDisplayName();
    public string WarehouseTitle { get; set; }
    /// <summary>
    /// Stock value as Remainder times SelfPrice; for example, 2.5 times 40 gives 100.
    /// RemainderGross plays no part in it.
    /// </summary>
    public decimal Total => Remainder * SelfPrice;
    public int WarehouseId { get; set; }
    public string UnitType { get; set; }
}
