/*
 * Contract for product checks. It tests whether marked products can be sold or refunded, looks up
 * MXIK info by ICPS, and updates label use on all products. A guard and a last-update log go with
 * that update.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface ITasnifProductValidator
    {
        Task<Result> CheckMarkProductCanBeSold(IEnumerable<ProductValidationOnkm> productValidationOnkms, bool isRefund);

        Task<Result<IEnumerable<TasnifProductDto>>> GetMxikInfoByIcps(string icps);
        Task<Result> UpdateAllProductsUseLabelAsync(int workerId);
        /// <summary>
        /// CanRequestUpdate is synchronous, so callers can test it before starting the asynchronous
        /// update.
        /// </summary>
        bool CanRequestUpdate();
        Task<LabelUpdateLog> GetLastUpdateLogAsync();
    }
}
