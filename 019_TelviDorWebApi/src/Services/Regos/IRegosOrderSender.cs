/*
 * Sends a RegosModel as a sale or a refund, and both return a SaleRecipeResponse.
 */
using TelviDor.VCR.Models.Response;
using TelviDor.WebApi.Models;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Regos
{
    public interface IRegosOrderSender
    {
        Task<SaleRecipeResponse> CreateOrderToRegos(RegosModel order);
        Task<SaleRecipeResponse> RefundOrderToRegos(RegosModel order);
    }
}
