/*
 * Mutable holder for one draft sale line: product identity, barcode and codes, unit price and
 * quantity, discount eligibility and total. The non-nullable strings use default! and so start as
 * null until they are set.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.VCR.Models;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Services
{
    internal sealed class _DraftLine
    {
        public OwnerType OwnerType { get; set; }
        public int ProductId { get; set; }
        public string Name { get; set; } = default!;
        public string Barcode { get; set; } = default!;
        public string? Icps { get; set; }
        public string? PackageCode { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal QuantityUnits { get; set; }
        public bool CanBeDiscounted { get; set; }
        public string Label { get; set; } = default!;
        public bool IsService { get; set; }
        public decimal DiscountTotal { get; set; }
    }
}
