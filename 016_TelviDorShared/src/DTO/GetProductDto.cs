/*
 * Full product record for clients: pricing, category, codes, printing and combo contents. It draws
 * on domain entities for printers, combo items and print properties.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class GetProductDto
{
    public int Id { get; set; }
    public string Title { get; set; }
    public decimal SelfPrice { get; set; }
    public decimal Price { get; set; }
    public int Priority { get; set; }
    public bool InSale { get; set; }
    public int ProductCategoryId { get; set; }
    public string Icps { get; set; }
    public string BarCode { get; set; }
    public bool UseInServicePercentage { get; set; }
    public bool IsCombo { get; set; }
    public bool UseLabel { get; set; }
    public string PackageCode { get; set; }
    /// <summary>
    /// Double, while the money and measure fields are decimal.
    /// </summary>
    public double Coefficient { get; set; }
    public string Description { get; set; }
    public decimal Measure { get; set; }
    public int BarCodePrinterId { get; set; }
    public bool IsCatchWeight { get; set; }
    /// <summary>
    /// Nullable, so a product need not be tied to a warehouse.
    /// </summary>
    public int? WarehouseId { get; set; }
    public MeasureUnit MeasureUnit { get; set; }
    /// <summary>
    /// Russian and Uzbek variants sit beside the base PackageCode.
    /// </summary>
    public string PackageCodeRu { get; set; }
    public string PackageCodeUz { get; set; }
    public OwnerType OwnerType { get; set; }
    public PrintProductPropertyItem PrintProductPropertyItem { get; set; }
    public string Image { get; set; }
    public IEnumerable<PrinterPlace> Printers { get; set; }
    /// <summary>
    /// A List, unlike the IEnumerable Printers, so callers can add to it directly.
    /// </summary>
    public List<ProductComboItem> ProductComboItems { get; set; }
}
