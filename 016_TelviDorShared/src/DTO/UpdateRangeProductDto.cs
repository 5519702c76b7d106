/*
 * Bulk edit for many products at once. Each editable value sits beside a Change flag, while the
 * sale, service-percentage and catch-weight settings are nullable bools without one.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class UpdateRangeProductDto
    {
        public IEnumerable<int> ProductsId { get; set; }
        public decimal Price { get; set; }
        public bool ChangePrice { get; set; }
        public bool? InSale { get; set; }
        public int ProductCategoryId { get; set; }
        public bool ChangeCategoryId { get; set; }
        public string Icps { get; set; }
        public bool ChangeIcps { get; set; }
        public string BarCode { get; set; }
        public bool ChangeBarCode { get; set; }
        public bool? UseInServicePercentage { get; set; }
        public string PackageCode { get; set; }
        public bool ChangePackageCode { get; set; }
        /// <summary>
        /// Measure, MeasureUnit and the print property each have their own Change flag, independent
        /// of the others.
        /// </summary>
        public decimal Measure { get; set; }
        public bool ChangeMeasure { get; set; }
        public int WarehouseId { get; set; }
        public bool ChangeWarehouse { get; set; }
        public bool? IsCatchWeight { get; set; }
        public MeasureUnit MeasureUnit { get; set; }
        public bool ChangeMeasureUnit { get; set; }
        public PrintProductPropertyItem PrintProductPropertyItem { get; set; }
        public bool ChangePrintProductPropertyItem { get; set; }
        public bool ChangePrinters { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new instance does not hold null here unless it is set to
        /// null.
        /// </summary>
        public IEnumerable<int> PrintersIds { get; set; } = new List<int>();
    }
}
