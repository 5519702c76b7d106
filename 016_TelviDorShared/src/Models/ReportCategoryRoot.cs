/*
 * Holds the per-order product report together with its grouped form. The sole constructor stores
 * both collections exactly as passed, so either one is null if null is given.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.Models
{
    public class ReportCategoryRoot
    {
        public ReportCategoryRoot(IEnumerable<ProductPerOrderReportModel> productPerOrderReportModels,
            IEnumerable<ProductPerOrderGroupedReportModel> productPerOrderGroupedReportModels)
        {
            ProductPerOrderReportModels = productPerOrderReportModels;
            ProductPerOrderGroupedReportModels = productPerOrderGroupedReportModels;
        }

        public IEnumerable<ProductPerOrderReportModel> ProductPerOrderReportModels { get; set; }
        public IEnumerable<ProductPerOrderGroupedReportModel> ProductPerOrderGroupedReportModels { get; set; }
    }
}
