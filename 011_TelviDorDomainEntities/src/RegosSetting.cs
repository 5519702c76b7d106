/*
 * Settings holding optional service and delivery codes, titles and barcodes. It also holds a VAT
 * on/off switch and two separate decimal VAT percentages.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities;

public class RegosSetting : BaseEntity
{
    public string? ServiceIcps { get; set; }

    public string? ServiceTitle { get; set; }

    public string? ServiceBarcode { get; set; }

    public string? DeliverIcps { get; set; }

    public string? DeliverBarcode { get; set; }

    public string? DeliverTitle { get; set; }

    public bool UseVAT { get; set; }

    public decimal VATPercent { get; set; }

    public decimal VATPercentLocal { get; set; }
}
