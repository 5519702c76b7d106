using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Entities.Reports;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    using Telvidor.Application.Common;
    using Telvidor.Application.Contract.Services;

    public partial class ReportService : IReportService
    {
#if false // another version of the canceled report (waste report types of another program); see GenerateCanceledReport in ReportService.OverallStatsAndCanceledReport.cs
        public async Task<PaginationCanceledObject<CanceledItemReportModel>> GetCanceledItemsReportAsync(WasteReportType wasteReportType,
            string searchKeyWord, DateTime beginDate, DateTime? endDate, ApplicationType? applicationType, int take, int skip)
        {
            // Any report type other than ByKitchen or ByCashier falls through to the per-dish
            // report, so a newly added enum value is grouped by food unless it gets its own
            // branch.
            if (wasteReportType == WasteReportType.ByKitchen)
                return await GetCanceledItemsReportByKitchenAsync(searchKeyWord, beginDate, endDate, applicationType,
                    take, skip);
            else if (wasteReportType == WasteReportType.ByCashier)
                return await GetCanceledItemsReportByCashierAsync(searchKeyWord, beginDate, endDate, applicationType,
                    take, skip);
            else
                return await GetCanceledItemsReportByFoodAsync(searchKeyWord, beginDate, endDate, applicationType,
                    take, skip);
        }
#endif
    }

    public static class StatisticsHelper
    {
        public static decimal CoefficientOfVariation(List<decimal> values)
        {
            // Computed before the empty check; StandardDeviation already returns 0 for fewer than
            // two values, so an empty list never reaches Average, which would throw.
            decimal sd = StandardDeviation(values);

            if (!values.Any())
            {
                return 0m;
            }

            decimal mean = values.Average();

            // A zero mean would divide by zero; the result is reported as 0 instead.
            if (mean == 0)
            {
                return 0;
            }

            // Result is a percentage, e.g. values 2 and 4 give mean 3, deviation 1, so 33.33.
            return sd / mean * 100;
        }

        public static decimal StandardDeviation(List<decimal> values)
        {
            if (values == null || values.Count < 2)
            {
                return 0m;
            }

            var mean = values.Average();
            // Population deviation (divides by Count, not Count - 1). The double round trip loses
            // decimal precision and throws if the squared sum exceeds the double-to-decimal range.
            return (decimal)Math.Sqrt((double)(values.Sum(v => (v - mean) * (v - mean)) / values.Count));
        }
    }
}
