/*
 * Sends sale, refund and duplicate-print receipt requests built from order items.
 */
using TelviDor.Domain.Entities;
using TelviDor.VCR.Models.Request;
using TelviDor.VCR.Models.Response;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Regos
{
    public interface IRegosVCRService
    {
        Task<SaleRecipeResponse> MakeReceiptSaleRequest(MakeRecipeRequestBase<OrderItem> makeRecipeRequestBase);
        /// <summary>
        /// Only the duplicate request takes an explicit auth string.
        /// </summary>
        Task<ResponseRoot> PrintChequeDuplicateRequest(RecipeDuplicateRequest request, string auth);
        Task<SaleRecipeResponse> MakeReceiptRefundRequest(MakeRecipeRequestBase<OrderItem> makeRecipeRequestBase);
        /// <summary>
        /// Synchronously sets the base URI that the requests use.
        /// </summary>
        void SetBaseUri(string baseUri);
    }
}
